/*
 * Fades the alpha of this object's CanvasGroup from `from` to `to` over `time` seconds along
 * `curve`, starting `delay` seconds after the first frame following Play or PlayReverse. Update
 * advances it each frame. At the end OnFinish runs, and the tween then stops or, according to
 * Effect, restarts the same way (Loop) or the other way (Pong).
 */
using UnityEngine;
using UnityEngine.UI;
using System;

[Serializable]
public class UITweenAlpha : MonoBehaviour
{
    public float from;
    public bool fromCurrent;
    public float to = 1;
    public bool toCurrent;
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
    /// -1 means idle; arming sets 0, and the run ends when it reaches 1.
    /// </summary>
    protected float lerp = -1;
    protected bool mStarted = false;
    protected float mfrom;
    protected float mto;
    protected bool _isForward = false;
    protected bool _isReverse = false;
    protected float startTime;
    protected CanvasGroup canvasGroup;
    /// <summary>
    /// Makes InitG capture the CanvasGroup and any current alpha just once, even though Awake, Play
    /// and PlayReverse all call it.
    /// </summary>
    protected bool init;
    protected Graphic graphic;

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

    void InitG()
    {
        if (init)
        {
            return;
        }
        init = true;

        canvasGroup = GetComponent<CanvasGroup>();

        if (fromCurrent)
        {
            from = canvasGroup.alpha;
        }
        if (toCurrent)
        {
            to = canvasGroup.alpha;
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
                // Example: delay 0.5 and a first frame at 2.0 s keep alpha at its start value
                // until 2.5 s.
                startTime = Time.time + delay;
            }

            if (Time.time < startTime)
            {
                return;
            }


            lerp += (1.0f / time) * Time.deltaTime;
            // Clamped so the final frame sets alpha to exactly mto.
            lerp = Mathf.Clamp01(lerp);
            canvasGroup.alpha = (mfrom + (mto - mfrom) * curve.Evaluate(lerp));

            if (lerp >= 1)
            {
                // OnFinish runs while the tween still counts as playing, before the restart or
                // Stop.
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
            // Play and PlayReverse set only their own flag, so the finished direction is cleared
            // before switching.
            if (_isForward)
            {
                _isForward = false;
                PlayReverse();
            }
            else if (_isReverse)
            {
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

        // Alpha jumps to the start value at once, even while the delay runs.
        canvasGroup.alpha = mfrom;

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

        canvasGroup.alpha = mfrom;

        startTime = Time.time;
        lerp = 0;
        mStarted = false;
        _isReverse = true;
    }
}
