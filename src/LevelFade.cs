/*
 * Animates the alpha of the attached Image after an optional delay: LevelAppear fades toward 0 and
 * LevelDisappear toward 1, eased by curve. Only the coroutine held in anim is tracked, and it is
 * stopped before a new one starts. When a pass ends, mode can chain one reverse pass (PingPong) or
 * a repeat (Loop).
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class LevelFade : MonoBehaviour {

	float from = 0f, to = 1f;
	public float delay = 0f, time = 0f;
	IEnumerator anim = null;
	Image img;

	public AnimationCurve curve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

	public AnimMode mode = AnimMode.Classic;

	public void LevelAppear() {
		Stop();
		StartCoroutine(anim = Anim(false));
	}

	public void LevelDisappear() {
		Stop();
		StartCoroutine(anim = Anim(true));
	}

	bool isPlaying() {
		return anim != null;
	}

	void Stop() {
		if (isPlaying()) {
			StopCoroutine(anim);
			anim = null;
		}
	}

	public void StopNow() {
		mode = AnimMode.Classic;
		Stop();
	}

	public void StopAfterAnim() {
		mode = AnimMode.Classic;
	}

	IEnumerator Anim(bool fadeIn) {
		if (delay > 0f)
			yield return new WaitForSeconds(delay);

		
		if (img == null)
			img = GetComponent<Image>();
		float startAlpha = img.color.a;


		float t = fadeIn ? to : from;

		float lerp = 0f;
		while (lerp < 1f) {
			// Progress grows by deltaTime/time each frame, so with time 1 the pass takes about one
			// second.
			lerp += 1f / time * Time.deltaTime;

			// This blends from the alpha at the start of the pass, so an interrupted fade
			// continues from where it stopped. For example, start 0.4, target 0, curve 0.5 gives
			// alpha 0.2.
			img.color = new Color(img.color.r, img.color.g, img.color.b, startAlpha + (t - startAlpha) * curve.Evaluate(lerp));

			yield return 0;
		}

		anim = null;

		if (mode == AnimMode.PingPong) {
			StartCoroutine(anim = Anim(!fadeIn));
			mode = AnimMode.Classic;
		} else if (mode == AnimMode.Loop) {
			StartCoroutine(anim = Anim(fadeIn));
		}
	}
	

}
