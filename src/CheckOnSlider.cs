/*
 * Fades a slider's CanvasGroup in while the slider is touched and back out after release,
 * recording the slider value on release if fully shown. Each fade is one coroutine held in
 * animSlidersAlpha. Starting a new fade stops the old one, and a finished fade-in chains a
 * fade-out unless the pointer is still down.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CheckOnSlider : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {

	public CanvasGroup canvasGroup;
	bool onSlider = false;
	float delayAutoHide = 2f;
	AnimationCurve alphaCurve = AnimationCurve.EaseInOut(0f,0f,1f,1f);
	public Slider slider;
	public float lastValue;
	IEnumerator animSlidersAlpha;

	public void Reset()
	{
		lastValue = slider.value;
		onSlider = false;

		if (animSlidersAlpha != null)
		{
			StopCoroutine(animSlidersAlpha);
			animSlidersAlpha = null;
		}

		canvasGroup.alpha = 0f;
	}

	void OnEnable()
	{
		Reset();
		SetSlidersAlpha(true);
	}

	void OnDisable()
	{
		Reset();
	}
	
	public void OnPointerDown(PointerEventData eventData)
	{
		onSlider = true;
		if (canvasGroup.alpha < 1f || animSlidersAlpha != null)
		{
			SetSlidersAlpha(true);
		}
	}

	public void OnPointerUp(PointerEventData eventData) 
	{ 
		onSlider = false;
		if (canvasGroup.alpha == 1f)
		{
			lastValue = slider.value;
		}
		if (animSlidersAlpha == null && canvasGroup.alpha > 0f)
		{
			SetSlidersAlpha(false);
		}
	}

	void SetSlidersAlpha(bool show)
	{
		if (animSlidersAlpha != null)
		{
			StopCoroutine(animSlidersAlpha);
			animSlidersAlpha = null;
		}

		if ((show && canvasGroup.alpha < 1f) || (!show && canvasGroup.alpha > 0f))
		{
			// Storing the enumerator lets a later call or Reset stop this exact fade.
			StartCoroutine(animSlidersAlpha = delaySetSlidersAlpha(show ? 1:0));
		}
	}

	IEnumerator delaySetSlidersAlpha(float target)
	{
		float from = canvasGroup.alpha;
		if (from != target && canvasGroup.gameObject.activeSelf)
		{
			// Fading in starts at once and lasts 0.5 s; fading out waits 2 s, then lasts 1 s. With
			// timeAlpha 0.5, lerp grows by twice the frame time, about 30 frames at 60 fps.
			float delay = target == 1f ? 0f : delayAutoHide;
			float timeAlpha = target == 1f ? 0.5f : 1f;
			float lerp = 0f;

			if (delay > 0f)
			{
				yield return new WaitForSeconds(delay);
			}
			while(lerp < 1)
			{
				lerp += 1f/timeAlpha * Time.deltaTime;
				canvasGroup.alpha = from + ((target - from) * alphaCurve.Evaluate(lerp));
				yield return 0;
			}
		}

		animSlidersAlpha = null;

		if (!onSlider && target == 1f)
		{
			SetSlidersAlpha(false);
		}
	}
}
