using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// A panel that animates in each time it is shown: every anim entry brings its target from its
/// mode's start pose (faded, shrunk or off screen) to the pose it has in the layout. UI.inAnim is
/// true until the last entry is done.
/// </summary>
public class Pan : MonoBehaviour {

	public enum Transition { None, Fade, Scale, SlideLeft, SlideRight, SlideUp, SlideDown }

	[Serializable]
	public class Anim {
		public RectTransform target;
		public Transition mode = Transition.Fade;
		public float delayIn;
		public float time = 0.3f;
		/// <summary>How long the panel takes to go; callers wait this before showing it again.</summary>
		public float delayOut = 0.3f;

		[NonSerialized] public bool ready;
		Vector2 pos;
		Vector3 scale;

		/// <summary>Takes the target's current layout as the pose the animation ends on.</summary>
		public void init() {
			pos = target.anchoredPosition;
			scale = target.localScale;
			ready = true;
		}

		/// <summary>t from 0 (start pose) to 1 (layout pose).</summary>
		public void Apply(float t) {
			CanvasGroup cg = target.GetComponent<CanvasGroup>();
			if (cg != null && mode == Transition.Fade) cg.alpha = t;
			target.localScale = mode == Transition.Scale ? scale * t : scale;
			Vector2 off = Vector2.zero;
			switch (mode) {
			case Transition.SlideLeft: off = new Vector2(Screen.width, 0f); break;
			case Transition.SlideRight: off = new Vector2(-Screen.width, 0f); break;
			case Transition.SlideUp: off = new Vector2(0f, -Screen.height); break;
			case Transition.SlideDown: off = new Vector2(0f, Screen.height); break;
			}
			target.anchoredPosition = pos + off * (1f - t);
		}
	}

	public Anim[] anim = new Anim[0];

	UI _ui;
	UI ui {
		get {
			if (_ui == null)
				_ui = FindObjectOfType<UI>();
			return _ui;
		}
	}

	bool animating;

	/// <summary>Puts every entry at its start pose, so that the panel shows from there.</summary>
	public void SetReadyToShow() {
		foreach (Anim a in anim) {
			if (!a.ready) a.init();
			a.Apply(0f);
		}
	}

	void OnEnable() {
		SetReadyToShow();
		if (!animating && ui != null) ui.nbPansInAnim++;
		animating = true;
		StartCoroutine(AnimIn());
	}

	void OnDisable() {
		// Hidden in the middle: the coroutine is stopped with the object, so end it here.
		EndAnim();
	}

	IEnumerator AnimIn() {
		float elapsed = 0f, total = 0f;
		foreach (Anim a in anim) total = Mathf.Max(total, a.delayIn + a.time);
		while (elapsed < total) {
			yield return null;
			elapsed += Time.deltaTime;
			foreach (Anim a in anim)
				a.Apply(a.time > 0f ? Mathf.Clamp01((elapsed - a.delayIn) / a.time) : (elapsed >= a.delayIn ? 1f : 0f));
		}
		EndAnim();
	}

	void EndAnim() {
		if (!animating) return;
		animating = false;
		foreach (Anim a in anim) a.Apply(1f);
		if (ui != null) ui.nbPansInAnim--;
	}
}
