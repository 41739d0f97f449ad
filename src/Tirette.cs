/*
 * Drives a pull-cord control that drags a banner down over the screen. OnPointerDown starts a
 * drag. Each Update then moves the cord's knob to the pointer within a reach, turns and stretches
 * the rope toward it, and moves the banner by the vertical drag while pushing homeUI's top edge
 * down. On release, or when a second touch or ui.inAnim cancels the drag, ReleaseRope springs the
 * rope back and PlayAnim settles the banner open or closed, fading the try-it button in or out.
 * While idle, the tr_tirette tween replays at random delays. OnEnable and OnDisable restore the
 * whole pose.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Advertisements;


public class Tirette : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    /// <summary>
    /// True from an accepted press until release or cancel. Update follows the pointer only while
    /// it is set, and OnPointerUp ignores releases without it.
    /// </summary>
    private bool dragOn = false;

    [Header("Bandeau")]
    public RectTransform bandeau;
    public RectTransform bandeauHolder;

    /// <summary>
    /// Banner travel when fully open, in canvas units. OnPointerDown can replace the 320 with
    /// banner1's height plus 68.
    /// </summary>
    private float maxDistance = 320;
    /// <summary>
    /// Always a third of maxDistance. A release must leave the banner at least this far below its
    /// start for it to stay open.
    /// </summary>
    private float minDistance;

    /// <summary>
    /// Knob reach from the press point while the banner is open. While it is closed the reach is
    /// maxDragDist + maxDistance, 620 with the defaults.
    /// </summary>
    private float maxDragDist = 300;
    
    private Vector2 startBandeauPos;
    /// <summary>
    /// Banner position when the current drag began; each drag frame offsets it by the pointer's
    /// vertical movement.
    /// </summary>
    private Vector2 lastBandeauPos;
    public float distDrag;
    private Vector2 startPos;
    private Vector2 curPos;
    public Vector2 from;
    public Vector2 to;

    public float timeAnim = 1;
    public AnimationCurve animCurve = AnimationCurve.Linear(0, 0, 1, 1);
    /// <summary>
    /// True when the latest drag step has the pointer at or below the press point; PlayAnim reads
    /// it to choose its target.
    /// </summary>
    private bool goDown = false;
    private float height;

    public AdvancedButton btn_tryIt;
    private UITweenAlpha ta_tryIt;
    /// <summary>
    /// Set once PlayAnim leaves the banner open; the next release then closes it whatever the drag
    /// direction.
    /// </summary>
    private bool alreadyDown = false;

    public MoreGamesCurtain moreGamesCurtain;

    [Header("Tirette")]
    public RectTransform corde;
    public RectTransform boutTirette;
    private Vector3 boutInitPos;
    public AnimationCurve ropeCurve = AnimationCurve.Linear(0, 0, 1, 1);
    public AnimationCurve lerpCurve = AnimationCurve.Linear(0, 0, 1, 1);
    private Quaternion initCordeRot;
    private float initCordeSize;
    private UITweenRotation tr_tirette;

    [Header("Autres")]
    public RectTransform homeUI;
    /// <summary>
    /// Banner travel beyond which homeUI's top edge moves down with the banner; Init overwrites the
    /// serialized value.
    /// </summary>
    public float homeUiPos;
    public Canvas canvas;
    public UI ui;
    private bool first = true;

    /// <summary>
    /// Handles of the running rope and banner coroutines, kept so they can be stopped; each
    /// coroutine sets its own handle back to null when it ends.
    /// </summary>
    private IEnumerator ropeAnim;
    private IEnumerator curAnim;
    
    private void Init()
    {
        // Example: a 1920-pixel screen at scaleFactor 2 gives height 960; with homeUI.anchorMax.y
        // 0.9, homeUiPos = 960 - 864 = 96.
        height = Screen.height / canvas.scaleFactor;
        minDistance = maxDistance / 3;

        startBandeauPos = lastBandeauPos = bandeau.localPosition;
        homeUiPos = height - homeUI.anchorMax.y * height;

        ta_tryIt = btn_tryIt.GetComponent<UITweenAlpha>();
        initCordeRot = corde.localRotation;
        boutInitPos = boutTirette.localPosition;
        initCordeSize = corde.sizeDelta.y;

        first = false;
    }

    void OnEnable()
    {
        if (first)
        {
            Init();
        }

        if (tr_tirette == null)
        {
            tr_tirette = GetComponent<UITweenRotation>();
        }

        // Return the try-it button to hidden and inert: stop its fade, drop ActivBtn so a pending
        // fade end cannot enable it, and set alpha to the fade's start value.
        if (ta_tryIt.isPlaying)
        {
            ta_tryIt.Stop();
        }
        ta_tryIt.OnFinish -= ActivBtn;
        btn_tryIt.interactable = false;
        ta_tryIt.GetComponent<CanvasGroup>().alpha = ta_tryIt.from;

        // ReleaseRope may have left the knob parented to the rope. Making it the rope's sibling
        // again keeps Update's local-position distances in one space.
        boutTirette.SetParent(corde.parent);
        boutTirette.localPosition = boutInitPos;
        corde.localRotation = initCordeRot;
        corde.sizeDelta = new Vector2(corde.sizeDelta.x, initCordeSize);
        // The first idle play waits 1 second. StartPlayTirette then hooks PlayTirette to OnFinish
        // so each play schedules the next.
        PlayFirstTirette();
        StartPlayTirette();
    }

    void OnDisable()
    {
        // Both coroutines and the idle tween are stopped before Reset so nothing writes over the
        // restored pose afterwards.
        dragOn = false;
        if (curAnim != null)
        {
            StopCoroutine(curAnim);
            curAnim = null;
        }
        StopTirette();
        if (ropeAnim != null)
        {
            StopCoroutine(ropeAnim);
            ropeAnim = null;
        }
        Reset();
    }

    void Reset()
    {
        bandeau.localPosition = lastBandeauPos = startBandeauPos;
        goDown = alreadyDown = false;
        homeUI.offsetMax = new Vector2(homeUI.offsetMax.x, 0);
        corde.localRotation = initCordeRot;
        boutTirette.localPosition = boutInitPos;
        corde.sizeDelta = new Vector2(corde.sizeDelta.x, initCordeSize);
    }

    void StartPlayTirette()
    {
        // Adds PlayTirette unless OnFinish compares equal to a delegate of PlayTirette alone.
        if (tr_tirette.OnFinish != new Action(PlayTirette))
        {
            tr_tirette.OnFinish += PlayTirette;
        }
    }

    void StopTirette()
    {
        if (tr_tirette != null)
        {
            if (tr_tirette.OnFinish == new Action(PlayTirette))
            {
                tr_tirette.OnFinish -= PlayTirette;
            }
            if (tr_tirette.isPlaying)
            {
                tr_tirette.Stop();
            }
            // Whatever point the tween had reached, this object goes back to identity rotation.
            tr_tirette.transform.localRotation = Quaternion.identity;
        }
    }

    void PlayFirstTirette()
    {
        tr_tirette.delay = 1;
        tr_tirette.Play();
    }

    void PlayTirette()
    {
        if (tr_tirette.isPlaying)
        {
            tr_tirette.Stop();
        }
        // The int overload of Random.Range excludes its maximum, so the wait is a whole 3 to 9
        // seconds.
        tr_tirette.delay = UnityEngine.Random.Range(3, 10);
        tr_tirette.Play();
    }

    void Update()
    {
        // A UI animation or a second touch cancels a drag in progress: the rope springs back and
        // the banner settles by itself.
        if (ui.inAnim || Input.touchCount > 1)
        {
            if (dragOn)
            {
                StartCoroutine(ropeAnim = ReleaseRope());
                dragOn = false;
                // During a UI animation the banner is always sent closed.
                if (ui.inAnim)
                {
                    goDown = alreadyDown = false;
                    StartCoroutine(curAnim = PlayAnim());
                }
                else if (Input.touchCount > 1)
                {
                    if (!alreadyDown)
                    {
                        // With a second finger, a closed banner goes down if the finger is at or
                        // below the start point (PlayAnim locks it open past minDistance), and an
                        // open banner closes.
                        goDown = (startPos.y - curPos.y) >= 0;
                    }
                    else
                    {
                        goDown = alreadyDown = false;
                    }
                    StartCoroutine(curAnim = PlayAnim());
                }
                return;
            }
        }

        if (dragOn)
        {
            curPos = Input.mousePosition / canvas.scaleFactor;
            float ecart = startPos.y - curPos.y;
            goDown = ecart >= 0;

            // distDrag is the full 2D distance and limits the knob. newTargetY always equals the
            // absolute value of ecart, since both points share x.
            distDrag = Vector3.Distance(startPos, curPos);
            float newTargetY = Vector2.Distance(new Vector2(0, lastBandeauPos.y), new Vector2(0, lastBandeauPos.y - ecart));

            Vector3 worldMousePos = new Vector3(canvas.worldCamera.ScreenToWorldPoint(Input.mousePosition).x, canvas.worldCamera.ScreenToWorldPoint(Input.mousePosition).y, canvas.transform.position.z);
            if (!alreadyDown)
            {
                // Beyond the reach, the knob stays on the line from the press point to the
                // pointer. Multiplying startPos by scaleFactor gives back screen pixels, and
                // multiplying the reach by the canvas localScale.x turns canvas units into world
                // units. Example: with the banner closed and the pointer 700 units away, the knob
                // sits 620 units out.
                if (distDrag >= maxDragDist + maxDistance)
                {
                    Vector3 worldStartPos = new Vector3(canvas.worldCamera.ScreenToWorldPoint(startPos * canvas.scaleFactor).x, canvas.worldCamera.ScreenToWorldPoint(startPos * canvas.scaleFactor).y, canvas.transform.position.z);
                    boutTirette.transform.position = worldStartPos + (worldMousePos - worldStartPos).normalized * ((maxDragDist + maxDistance) * canvas.transform.localScale.x);
                }
                else
                {
                    boutTirette.transform.position = worldMousePos;
                }                
            }
            else
            {
                if (distDrag >= maxDragDist)
                {
                    Vector3 worldStartPos = new Vector3(canvas.worldCamera.ScreenToWorldPoint(startPos * canvas.scaleFactor).x, canvas.worldCamera.ScreenToWorldPoint(startPos * canvas.scaleFactor).y, canvas.transform.position.z);
                    boutTirette.transform.position = worldStartPos + (worldMousePos - worldStartPos).normalized * (maxDragDist * canvas.transform.localScale.x);
                }
                else
                {
                    boutTirette.transform.position = worldMousePos;
                }
            }

            // The rotation maps this object's down axis onto the rope-to-knob direction, and the
            // rope's height becomes the knob distance, so the rope ends at the knob.
            corde.localRotation = Quaternion.FromToRotation(-transform.up, boutTirette.position - corde.position);
            corde.sizeDelta = new Vector2(corde.sizeDelta.x, Vector2.Distance(corde.localPosition, boutTirette.localPosition));

            int sens = goDown ? 1 : -1;
            // Banner travel if this step were applied, with maxDistance 320. A closed banner
            // dragged down 100 gives 100. Dragged up 40 it gives -40, and the return keeps it
            // closed. An open banner dragged 60 further gives 380, over the 370 limit, so it stays
            // put.
            float curDist = Vector2.Distance(startBandeauPos, lastBandeauPos) + newTargetY*sens;
            if (curDist <= 0 || curDist >= maxDistance + 50)
            {
                return;
            }
            // The banner moves only while it lies between its start and 50 units past full travel;
            // x stays pinned to the start.
            if (bandeau.localPosition.y <= startBandeauPos.y)
            {
                if (bandeau.localPosition.y >= startBandeauPos.y - maxDistance - 50)
                {
                    bandeau.localPosition = new Vector2(startBandeauPos.x, lastBandeauPos.y - ecart);

                    // Example: homeUiPos 96 and curDist 150 give offsetMax.y -54, lowering
                    // homeUI's top edge by the 54 units the banner covers past homeUiPos.
                    if (curDist > homeUiPos)
                    {
                        homeUI.offsetMax = new Vector2(homeUI.offsetMax.x, homeUiPos - curDist);
                    }
                    else
                    {
                        homeUI.offsetMax = new Vector2(homeUI.offsetMax.x, 0);
                    }
                }
            }
        }


    }

    /// <summary>
    /// Relâche la corde
    /// </summary>
    IEnumerator ReleaseRope()
    {
        // The knob becomes a child of the rope so it rides back with it. Over 2 seconds the
        // rotation blends component-wise along ropeCurve, while the length samples lerpCurve at
        // four times the rate, reaching the curve's x = 1 after half a second.
        Quaternion Rfrom = corde.localRotation;
        Quaternion Rto = initCordeRot;

        boutTirette.SetParent(corde);
        float Sfrom = corde.sizeDelta.y;
        float Sto = initCordeSize;

        float time = 2f;
        float lerp = 0;
        while (lerp < 1)
        {
            lerp += 1f / time * Time.deltaTime;
            corde.localRotation = new Quaternion(Rfrom.x + (Rto.x - Rfrom.x) * ropeCurve.Evaluate(lerp), Rfrom.y + (Rto.y - Rfrom.y) * ropeCurve.Evaluate(lerp), Rfrom.z + (Rto.z - Rfrom.z) * ropeCurve.Evaluate(lerp), Rfrom.w + (Rto.w - Rfrom.w) * ropeCurve.Evaluate(lerp));
            corde.sizeDelta = new Vector2(corde.sizeDelta.x, Sfrom + (Sto - Sfrom) * lerpCurve.Evaluate(lerp * 4));
            yield return 0;
        }

        boutTirette.SetParent(corde.parent);
        boutTirette.localPosition = boutInitPos;
        PlayTirette();
        StartPlayTirette();

        ropeAnim = null;
    }

    #region//DRAG

    public void OnPointerDown(PointerEventData eventData)
    {
        // Presses during a UI animation or with several touches are ignored and start no drag.
        if (ui.inAnim || Input.touchCount > 1)
        {
            return;
        }

        // Resync the travel with banner1's size. Example: a banner height of 252 gives maxDistance
        // 320, minDistance about 106.7 and a holder height of 355.
        if (bandeauHolder.sizeDelta.y != maxDistance)
        {
            moreGamesCurtain.InitBannersSizes();
            maxDistance = moreGamesCurtain.banner1.rectTransform.sizeDelta.y + 68f;
            minDistance = maxDistance / 3;
            bandeauHolder.sizeDelta = new Vector2(bandeauHolder.sizeDelta.x, maxDistance + 35);
        }

        // Stopping PlayAnim freezes the banner where it is. lastBandeauPos then takes that spot,
        // so the new drag continues from it.
        if (curAnim != null)
        {
            StopCoroutine(curAnim);
            curAnim = null;
        }
        startPos = Input.mousePosition / canvas.scaleFactor;
        lastBandeauPos = bandeau.localPosition;

        StopTirette();
        // The cancelled release never reaches its own cleanup, so the knob is reparented and reset
        // here.
        if (ropeAnim != null)
        {
            StopCoroutine(ropeAnim);
            boutTirette.SetParent(corde.parent);
            boutTirette.localPosition = boutInitPos;
            ropeAnim = null;
        }
        dragOn = true;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (ui.inAnim || !dragOn)
        {
            return;
        }

        StartCoroutine(ropeAnim = ReleaseRope());

        distDrag = 0;
        dragOn = false;

        // An open banner closes on any release; otherwise goDown keeps the direction of the last
        // drag frame.
        if (alreadyDown)
        {
            goDown = alreadyDown = false;
        }

        StartCoroutine(curAnim = PlayAnim());
    }
    #endregion

    #region//ANIM

    /// <summary>
    /// Moves the banner from where it is to open or closed over timeAnim seconds, updating homeUI
    /// as a drag frame does. When it ends open, it reveals the try-it button.
    /// </summary>
    IEnumerator PlayAnim()
    {
        from = bandeau.localPosition;
        // Measured before moving, then used after the animation to tell whether the banner ended
        // open.
        bool pastMinDistance = (startBandeauPos.y - bandeau.localPosition.y >= minDistance);

        if (goDown)
        {           
            // Example with maxDistance 320 and minDistance about 106.7: released 80 below its
            // start, the banner returns to start; released 120 below, it goes to 320 below.
            to = new Vector2(from.x, (startBandeauPos.y - bandeau.localPosition.y >= minDistance) ? (startBandeauPos.y - maxDistance) : startBandeauPos.y);
        }
        else
        {
            to = new Vector2(from.x, startBandeauPos.y);

            // Closing fades the try-it button out and disables it at once.
            if (ta_tryIt.isPlaying)
            {
                ta_tryIt.Stop();
            }
            ta_tryIt.OnFinish -= ActivBtn;
            btn_tryIt.interactable = false;
            ta_tryIt.PlayReverse();
        }

        float lerp = 0;
        while (lerp < 1)
        {
            // With timeAnim 1, lerp reaches 1 after about one second; the last step may pass 1
            // slightly, and the curve is evaluated there.
            lerp += 1f / timeAnim * Time.deltaTime;
            bandeau.localPosition = from + (to - from) * animCurve.Evaluate(lerp);
            float curDist = Vector2.Distance(startBandeauPos, bandeau.localPosition);
            if (curDist > homeUiPos)
            {
                homeUI.offsetMax = new Vector2(homeUI.offsetMax.x, homeUiPos - curDist);
            }
            else
            {
                homeUI.offsetMax = new Vector2(homeUI.offsetMax.x, 0);
            }
            yield return 0;
        }

        // ActivBtn is hooked after the fade-in starts, so the button becomes interactable only
        // when that fade ends; an already interactable button is left alone.
        if (goDown && pastMinDistance)
        {
            alreadyDown = true;
            if (!btn_tryIt.interactable)
            {
                if (ta_tryIt.isPlaying)
                {
                    ta_tryIt.Stop();
                }
                ta_tryIt.Play();
                ta_tryIt.OnFinish += ActivBtn;
            }
                
        }
        curAnim = null;
    }

    void ActivBtn()
    {
        btn_tryIt.interactable = true;
    }
    #endregion
}
