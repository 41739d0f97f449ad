using UnityEngine;
using System;

/// <summary>
/// Tweens the local scale of this object.
/// </summary>
[Serializable]
public class UITweenScale : Tween
{
    protected override void UpdateMe(Vector3 v)
    {
        transform.localScale = v;
    }

    protected override void Init(Vector3 v)
    {
        transform.localScale = v;
    }

    protected override Vector3 Current()
    {
        return transform.localScale;
    }
}
