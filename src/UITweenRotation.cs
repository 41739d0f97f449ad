using UnityEngine;
using System;

/// <summary>
/// Tweens the local euler angles of this object.
/// </summary>
[Serializable]
public class UITweenRotation : Tween
{
    protected override void UpdateMe(Vector3 v)
    {
        transform.localEulerAngles = v;
    }

    protected override void Init(Vector3 v)
    {
        transform.localEulerAngles = v;
    }

    protected override Vector3 Current()
    {
        return transform.localEulerAngles;
    }
}
