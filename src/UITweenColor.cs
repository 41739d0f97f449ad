/*
 * Blends the color of this object's Graphic between two colors over `time` seconds along `curve`,
 * after an optional delay. Play or PlayReverse picks the direction and sets the start color, and
 * Update interpolates each frame. On finish OnFinish runs, and the tween then stops or Effect
 * restarts it: Loop in the same direction, Pong in the opposite one.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

[Serializable]
public class UITweenColor : MonoBehaviour
{
    public Color from = Color.white;
    public bool fromCurrent;
    public Color to = Color.white;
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
    /// Progress from 0 to 1 while running; -1 when no run is armed, which Update skips.
    /// </summary>
    protected float lerp = -1;
    protected bool mStarted = false;
    protected Color mfrom;
    protected Color mto;
    protected bool _isForward = false;
    protected bool _isReverse = false;
    protected float startTime;
    protected RectTransform rt;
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

        rt = GetComponent<RectTransform>();
        // fromCurrent and toCurrent read the Graphic's color here, and only once.
        graphic = GetComponent<Graphic>();

        if (fromCurrent)
        {
            from = graphic.color;
        }
        if (toCurrent)
        {
            to = graphic.color;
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
                // The delay is counted from this first frame rather than from Play.
                startTime = Time.time + delay;
            }

            if (Time.time < startTime)
            {
                return;
            }


            lerp += (1.0f / time) * Time.deltaTime;
            lerp = Mathf.Clamp01(lerp);
            // Channels blend independently, alpha included. Example: white to (1, 0, 0, 1) at
            // curve value 0.5 gives (1, 0.5, 0.5, 1).
            graphic.color = (mfrom + (mto - mfrom) * curve.Evaluate(lerp));

            if (lerp >= 1)
            {
                // Called before Stop or the restart, so isPlaying is still true inside it.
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
                // Clearing _isForward before PlayReverse leaves only the reverse flag set.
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
    /// Stop leaves the color at its last value.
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

        graphic.color = mfrom;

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

        graphic.color = mfrom;

        startTime = Time.time;
        lerp = 0;
        mStarted = false;
        _isReverse = true;
    }
}
