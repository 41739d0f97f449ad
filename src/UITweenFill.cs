/*
 * Animates the fillAmount of this object's Image between `from` and `to` over `time` seconds along
 * `curve`, after a delay counted from the first frame of the run. Play or PlayReverse applies
 * FillMethod and the start amount, and Update steps the value. At the end OnFinish runs and the
 * tween stops, or Effect restarts it in the same direction (Loop) or the other one (Pong).
 */
using UnityEngine;
using UnityEngine.UI;
using System;

[Serializable]
public class UITweenFill : MonoBehaviour
{
    public float from;
    public bool fromCurrent;
    public float to = 1;
    public bool toCurrent;
    public Image.FillMethod FillMethod;
    public float delay;

    [SerializeField]
    public AnimationCurve curve = AnimationCurve.Linear(0, 0, 1, 1);

    public enum Effect
    {
        None,
        Loop,
        Pong
    }

    public enum PlayOnStart
    {
        None,
        Play,
        PlayReverse
    }
    public PlayOnStart playOnStart;

    public Effect effect;

    public Action OnFinish = () => { };

    public float time = 1;
    /// <summary>
    /// -1 keeps Update idle; a run goes from 0 to 1.
    /// </summary>
    protected float lerp = -1;
    protected bool mStarted = false;
    protected float mfrom;
    protected float mto;
    protected bool _isForward = false;
    protected bool _isReverse = false;
    protected float startTime;
    protected Image image;
    protected bool init;

    public bool isPlaying
    {
        get
        {
            return _isForward || _isReverse;
        }
    }

    void Awake()
    {
        InitG();
    }

    /// <summary>
    /// Idempotent: the Image and any fromCurrent or toCurrent amounts are read only the first time.
    /// </summary>
    void InitG()
    {
        if (init)
        {
            return;
        }
        init = true;

        image = GetComponent<Image>();

        if (fromCurrent)
        {
            from = image.fillAmount;
        }
        if (toCurrent)
        {
            to = image.fillAmount;
        }
    }

    void Start()
    {
        if (playOnStart == PlayOnStart.Play)
        {
            Play();
        }
        else if (playOnStart == PlayOnStart.PlayReverse)
        {
            PlayReverse();
        }
    }

    void Update()
    {
        if ((isPlaying) && (lerp != -1))
        {
            if ((!mStarted) && (lerp == 0))
            {
                mStarted = true;
                startTime = Time.time + delay;
            }

            if (Time.time < startTime)
            {
                return;
            }


            // Example: from 0 to 1 with a linear curve and time 2, fillAmount is 0.5 one second
            // after the delay ends.
            lerp += (1.0f / time) * Time.deltaTime;
            lerp = Mathf.Clamp01(lerp);
            image.fillAmount = (mfrom + (mto - mfrom) * curve.Evaluate(lerp));

            if (lerp >= 1)
            {
                // OnFinish fires before the tween is stopped or restarted.
                OnFinish();
                lerp = -1;

                mStarted = false;

                if (effect != Effect.None)
                {
                    RestartWithEffect();
                }
                else
                {
                    Stop();
                }
            }
        }
    }

    #region effect

    void RestartWithEffect()
    {
        if (effect == Effect.Loop)
        {
            if (_isReverse)
            {
                PlayReverse();
            }
            else
            {
                Play();
            }
        }
        else if (effect == Effect.Pong)
        {
            if (_isForward)
            {
                _isForward = false;
                PlayReverse();
            }
            else if (_isReverse)
            {
                // Clearing _isReverse before Play leaves only the forward flag set.
                _isReverse = false;
                Play();
            }
        }
    }

    #endregion

    public void Stop()
    {
        _isForward = false;
        _isReverse = false;
    }

    public void Play()
    {
        InitG();

        mfrom = from;
        mto = to;

        // FillMethod is reapplied on every run, so edits to it take effect on the next Play or
        // PlayReverse.
        image.fillMethod = FillMethod;
        image.fillAmount = mfrom;

        startTime = Time.time;
        lerp = 0;
        mStarted = false;
        _isForward = true;
    }


    public void PlayReverse()
    {
        InitG();

        mfrom = to;
        mto = from;

        image.fillMethod = FillMethod;
        image.fillAmount = mfrom;

        startTime = Time.time;
        lerp = 0;
        mStarted = false;
        _isReverse = true;
    }
}
