using System;
using UnityEngine;

/// <summary>
/// An int kept in PlayerPrefs under the key set in the scene; unset reads as defaultValue.
/// </summary>
[Serializable]
public class PlayerPreference {
	public string key;
	public int defaultValue;

	public int val {
		get { return PlayerPrefs.GetInt(key, defaultValue); }
		set { PlayerPrefs.SetInt(key, value); }
	}
}
