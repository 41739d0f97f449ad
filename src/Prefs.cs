using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The game's saved values. Each one reads and writes PlayerPrefs under its own key ("name", or
/// "name_i" for an array entry), so a value set in one launch is there in the next.
/// </summary>
public class Prefs {
	static Prefs _instance;
	public static Prefs Instance {
		get { return _instance ?? (_instance = new Prefs()); }
	}

	public PrefInt pref_nbLaunch = new PrefInt("nbLaunch");
	public PrefDate pref_installDate = new PrefDate("installDate");
	public PrefDate pref_lastDayPlayed = new PrefDate("lastDayPlayed");
	public PrefInt pref_levelsProgress = new PrefInt("levelsProgress");
	public PrefInt pref_lastLevelWithHint = new PrefInt("lastLevelWithHint");
	public PrefIntArray pref_tutoDone = new PrefIntArray("tutoDone");
	public PrefIntArray pref_dailyChallengeDone = new PrefIntArray("dailyChallengeDone");
	public PrefBoolArray pref_dailyHintAlreadyAsked = new PrefBoolArray("dailyHintAlreadyAsked");

	// Statistics
	public PrefInt pref_nbLvlsDone = new PrefInt("nbLvlsDone");
	public PrefInt pref_allLvlsDone = new PrefInt("allLvlsDone");
	public PrefInt pref_nb7x7Done = new PrefInt("nb7x7Done");
	public PrefInt pref_nb8x8Done = new PrefInt("nb8x8Done");
	public PrefInt pref_nb9x9Done = new PrefInt("nb9x9Done");
	public PrefInt pref_nbFirstTimer = new PrefInt("nbFirstTimer");
	public PrefInt pref_nbLvlDoneWith1Loop = new PrefInt("nbLvlDoneWith1Loop");
	public PrefInt pref_nbLvlDoneWith2Loops = new PrefInt("nbLvlDoneWith2Loops");
	public PrefInt pref_nbVictoriesInARow = new PrefInt("nbVictoriesInARow");
	public PrefInt pref_maxNbVictoriesInARow = new PrefInt("maxNbVictoriesInARow");
	public PrefInt pref_nbMixColorsForTarget = new PrefInt("nbMixColorsForTarget");
	public PrefInt pref_nbMix3ColorsForTarget = new PrefInt("nbMix3ColorsForTarget");

	/// <summary>
	/// Done mark of a daily level (id = Calendar.GetLevelFromDate of its day, as the calendar's
	/// day buttons read it); the change reaches them through pref_dailyChallengeDone.onchange.
	/// </summary>
	public void markDone(int id, bool done) {
		pref_dailyChallengeDone[id] = done ? 1 : 0;
	}
}

public class PrefInt {
	readonly string key;
	public PrefInt(string key) { this.key = key; }
	public int val {
		get { return PlayerPrefs.GetInt(key, 0); }
		set { PlayerPrefs.SetInt(key, value); }
	}
}

public class PrefBool {
	readonly string key;
	public PrefBool(string key) { this.key = key; }
	public bool val {
		get { return PlayerPrefs.GetInt(key, 0) != 0; }
		set { PlayerPrefs.SetInt(key, value ? 1 : 0); }
	}
}

/// <summary>A date kept as a round-trip string; unset reads as defaultValue.d (DateTime.MinValue).</summary>
public class PrefDate {
	public struct Value { public DateTime d; }
	readonly string key;
	public Value defaultValue;
	public PrefDate(string key) { this.key = key; }
	public DateTime val {
		get {
			string s = PlayerPrefs.GetString(key, string.Empty);
			return s.Length == 0 ? defaultValue.d : DateTime.Parse(s, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
		}
		set { PlayerPrefs.SetString(key, value.ToString("o", CultureInfo.InvariantCulture)); }
	}
}

/// <summary>Int entries under "key_i", unset ones 0; every write raises onchange(index, value).</summary>
public class PrefIntArray {
	readonly string key;
	public event Action<int, int> onchange;
	public PrefIntArray(string key) { this.key = key; }
	public int this[int i] {
		get { return PlayerPrefs.GetInt(key + "_" + i, 0); }
		set {
			PlayerPrefs.SetInt(key + "_" + i, value);
			if (onchange != null) onchange(i, value);
		}
	}
}

public class PrefBoolArray {
	readonly string key;
	public PrefBoolArray(string key) { this.key = key; }
	public bool this[int i] {
		get { return PlayerPrefs.GetInt(key + "_" + i, 0) != 0; }
		set { PlayerPrefs.SetInt(key + "_" + i, value ? 1 : 0); }
	}
}
