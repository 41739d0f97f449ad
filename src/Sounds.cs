using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public enum SFX { Turn, Target, Water, Timer, GoodJob, GameOver }

public enum Music { Home, InGame }

/// <summary>A clip with its volume, as set in the inspector (button and slot sounds).</summary>
[Serializable]
public class RefAudioClip {
	public AudioClip clip;
	public float volume = 1f;
}

/// <summary>
/// Plays the game's sounds: one-shot effects on one AudioSource, each looping effect and each
/// music on an AudioSource of its own, with optional delay and volume fades. Clips are set in the
/// inspector, indexed by SFX and Music; a missing clip plays nothing.
/// </summary>
public class Sounds : MonoBehaviour {
	public AudioClip[] sfxClips;
	public AudioClip[] musicClips;
	public RefAudioClip sfx_click;
	public RefAudioClip sfx_locked;

	Dictionary<string, AudioSource> sources = new Dictionary<string, AudioSource>();
	Dictionary<AudioSource, IEnumerator> fades = new Dictionary<AudioSource, IEnumerator>();

	private static Sounds _instance = null;

	public static Sounds Instance {
		get {
			if( _instance == null )
				_instance = GameObject.FindObjectOfType<Sounds> ();
			return _instance;
		}
	}

	AudioSource Source(string name) {
		AudioSource s;
		if (!sources.TryGetValue(name, out s) || s == null)
			sources[name] = s = gameObject.AddComponent<AudioSource>();
		return s;
	}

	static AudioClip Clip(AudioClip[] clips, int i) {
		return clips != null && i < clips.Length ? clips[i] : null;
	}

	public void PlaySound(SFX sfx, float delay = 0f) {
		AudioClip clip = Clip(sfxClips, (int)sfx);
		if (clip == null) return;
		if (delay > 0f) StartCoroutine(PlayDelayed(clip, 1f, delay));
		else Source("sfx").PlayOneShot(clip, 1f);
	}

	public void PlaySound(RefAudioClip sound) {
		if (sound != null && sound.clip != null) Source("sfx").PlayOneShot(sound.clip, sound.volume);
	}

	IEnumerator PlayDelayed(AudioClip clip, float volume, float delay) {
		yield return new WaitForSeconds(delay);
		Source("sfx").PlayOneShot(clip, volume);
	}

	/// <summary>Starts the music (fading in over fade seconds after delay) unless it already plays.</summary>
	public void PlayMusic(Music music, float fade = 0f, float delay = 0f) {
		StartLoop("music" + music, Clip(musicClips, (int)music), delay, fade, -1f, 0f);
	}

	public void StopMusic(Music music, float fade = 0f) {
		StopLoop("music" + music, fade);
	}

	public void PlaySoundLoop(SFX sfx) {
		StartLoop("loop" + sfx, Clip(sfxClips, (int)sfx), 0f, 0f, -1f, 0f);
	}

	/// <summary>Plays the loop for duration seconds, then fades it out; a new call restarts the count.</summary>
	public void PlaySoundLoopFor(SFX sfx, float delay, float fadeIn, float duration, float fadeOut) {
		StartLoop("loop" + sfx, Clip(sfxClips, (int)sfx), delay, fadeIn, duration, fadeOut);
	}

	public void StopSoundLoop(SFX sfx, float fade = 0f) {
		StopLoop("loop" + sfx, fade);
	}

	void StartLoop(string name, AudioClip clip, float delay, float fadeIn, float duration, float fadeOut) {
		if (clip == null) return;
		Run(Source(name), Loop(Source(name), clip, delay, fadeIn, duration, fadeOut));
	}

	void StopLoop(string name, float fade) {
		AudioSource s;
		if (sources.TryGetValue(name, out s) && s != null) Run(s, FadeOut(s, fade));
	}

	void Run(AudioSource s, IEnumerator co) {
		IEnumerator old;
		if (fades.TryGetValue(s, out old)) StopCoroutine(old);
		fades[s] = co;
		StartCoroutine(co);
	}

	IEnumerator Loop(AudioSource s, AudioClip clip, float delay, float fadeIn, float duration, float fadeOut) {
		if (delay > 0f) yield return new WaitForSeconds(delay);
		if (s.clip != clip || !s.isPlaying) {
			s.clip = clip;
			s.loop = true;
			s.volume = fadeIn > 0f ? 0f : 1f;
			s.Play();
		}
		while (fadeIn > 0f && s.volume < 1f) {
			s.volume = Mathf.Min(1f, s.volume + Time.deltaTime / fadeIn);
			yield return null;
		}
		s.volume = 1f;
		if (duration < 0f) yield break;
		yield return new WaitForSeconds(duration);
		IEnumerator end = FadeOut(s, fadeOut);
		while (end.MoveNext()) yield return end.Current;
	}

	IEnumerator FadeOut(AudioSource s, float fade) {
		while (fade > 0f && s.volume > 0f && s.isPlaying) {
			s.volume = Mathf.Max(0f, s.volume - Time.deltaTime / fade);
			yield return null;
		}
		s.Stop();
	}
}
