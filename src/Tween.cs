/*
 * Abstract base for tweens that move a Vector3 value from `from` to `to` over `time` seconds along
 * `curve`, after an optional delay. Subclasses supply Init to apply the start value, UpdateMe to
 * apply each step and Current to read the live value. Play or PlayReverse arms a run, and Update
 * advances it each frame. On finish, OnFinish is called and the tween either stops or restarts
 * according to Effect: Loop repeats the same direction and Pong alternates.
 */
using UnityEngine;
using System;

[Serializable]
public abstract class Tween : MonoBehaviour
{
    public Vector3 from;
    public bool fromCurrent;
    public Vector3 to;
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
    /// -1 marks idle; Play and PlayReverse set it to 0, and Update raises it to 1.
    /// </summary>
    protected float lerp = -1;
    protected bool mStarted = false;
    protected Vector3 mfrom;
    protected Vector3 mto;
    protected bool _isForward = false;
    protected bool _isReverse = false;
    protected float startTime;
    protected RectTransform rt;
    /// <summary>
    /// Guards InitG so the RectTransform and any fromCurrent or toCurrent values are captured once.
    /// </summary>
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
    /// Play and PlayReverse also call this, so they work even when run before Awake.
    /// </summary>
    void InitG()
    {
        if (init)
        {
            return;
        }
        init = true;

        rt = GetComponent<RectTransform>();

        if (fromCurrent)
        {
            from = Current();
        }
        if (toCurrent)
        {
            to = Current();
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

    protected abstract void UpdateMe(Vector3 v);

    protected abstract void Init(Vector3 v);

    protected abstract Vector3 Current();

    void Update()
    {
        if ((isPlaying) && (lerp != -1))
        {
            // The delay counts from the first Update after arming. Example: delay 1 and a first
            // Update at 5.0 s mean values change from 6.0 s and, with time 1, finish near 7.0 s.
            if ((!mStarted) && (lerp == 0))
            {
                mStarted = true;
                startTime = Time.time + delay;
            }

            if (Time.time < startTime)
            {
                return;
            }


            lerp += (1.0f / time) * Time.deltaTime;
            lerp = Mathf.Clamp01(lerp);
            UpdateMe(mfrom + (mto - mfrom) * curve.Evaluate(lerp));

            if (lerp >= 1)
            {
                // With an effect, OnFinish runs before the restart. With None it runs after Stop,
                // so handlers see isPlaying false and can call Play without being undone.
                if (effect != Effect.None)
                {
                    OnFinish();
                }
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

                if (effect == Effect.None)
                {
                    OnFinish();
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
            // Play and PlayReverse each set only their own flag, so Pong clears the finished one
            // first.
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

    /// <summary>
    /// Only the flags clear; the value stays where it was last applied.
    /// </summary>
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

        Init(mfrom);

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

        Init(mfrom);

        startTime = Time.time;
        lerp = 0;
        mStarted = false;
        _isReverse = true;
    }
}
