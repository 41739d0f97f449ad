/*
 * Plays a tutorial hand gesture while the object is active. The sprite fades in once from
 * transparent over timeFade seconds. Meanwhile the object moves between its resting pose and that
 * pose plus targetAnimMove, one leg every timeMove seconds, turning back at each end. OnEnable
 * restarts both coroutines and OnDisable stops them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TutoHandAnim : MonoBehaviour
{
    private Vector3 initPose;

    public SpriteRenderer img;

    public float timeFade = 0.5f;
    public float timeMove = 1;

    public Vector3 targetAnimMove;

    public AnimationCurve curve = AnimationCurve.Linear(0, 0, 1, 1);

    private IEnumerator animFade;
    private IEnumerator animMove;

    private bool goUp = true;

    void Init()
    {
        // The resting pose is captured again on every enable; OnDisable puts the hand back on it,
        // so a hand disabled mid-move does not start from there.
        initPose = transform.localPosition;

        // Alpha starts at 0 so the fade begins from invisible.
        img.color = new Color(img.color.r, img.color.g, img.color.b, 0);

        if (animFade != null)
        {
            StopCoroutine(animFade);
            animFade = null;
        }
        if (animMove != null)
        {
            StopCoroutine(animMove);
            animMove = null;
        }
        // The first leg always goes out from the resting pose.
        goUp = true;
    }

    private void OnEnable()
    {
        Init();

        StartCoroutine(animFade = AnimFade());
        StartCoroutine(animMove = AnimMove());
    }

    private void OnDisable()
    {
        transform.localPosition = initPose;
        if (animFade != null)
        {
            StopCoroutine(animFade);
            animFade = null;
        }
        if (animMove != null)
        {
            StopCoroutine(animMove);
            animMove = null;
        }
    }

    IEnumerator AnimFade()
    {
        float from = 0;
        float to = 1;

        float lerp = 0;
        while (lerp < 1)
        {
            lerp += 1f / timeFade * Time.deltaTime;
            img.color = new Color(img.color.r, img.color.g, img.color.b, from + (to - from) * curve.Evaluate(lerp));
            yield return 0;
        }
        animFade = null;
    }

    IEnumerator AnimMove()
    {
        // goUp picks the leg direction: outward when true, back to the rest pose when false.
        Vector3 from = goUp ? initPose : initPose + targetAnimMove;
        Vector3 to = goUp ? initPose + targetAnimMove : initPose;


        float lerp = 0;
        while (lerp < 1)
        {
            lerp += 1f / timeMove * Time.deltaTime;
            transform.localPosition = from + (to - from) * curve.Evaluate(lerp);
            yield return 0;
        }
        animMove = null;
        // Each finished leg flips goUp and starts the next one, so the motion repeats until the
        // object is disabled.
        if (gameObject.activeSelf)
        {
            goUp = !goUp;
            StartCoroutine(animMove = AnimMove());
        }
    }
}
