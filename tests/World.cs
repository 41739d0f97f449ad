using System;
using System.IO;
using UnityEngine;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A fresh engine world for one test: no objects, time 0, its own player prefs file, stand-in
/// options off. Scenes are the example's own builders; commands go through the example's Shell.
/// </summary>
public sealed class World : IDisposable
{
	public readonly Shell Shell = new Shell();
	readonly string prefsFile = Path.Combine(Path.GetTempPath(), "riverprefs-" + Guid.NewGuid().ToString("N") + ".txt");

	static World() { Scenes.Register(); }

	public World()
	{
		Host.Reset();
		PlayerPrefs.FilePath = prefsFile;
		AndroidPlugin.Core.amazonBuild = false;
		VideoReward.ready = false;
		if (AndroidPlugin.GameServices.isSignedIn()) AndroidPlugin.GameServices.signOut();
	}

	/// <summary>Loads a scene; before runs on its objects before their Awake, as an inspector value would.</summary>
	public void Load(int scene, Action before = null, float seconds = 0.5f)
	{
		Action<int> hook = i => before?.Invoke();
		Host.SceneBuilt += hook;
		try { Host.LoadScene(scene); }
		finally { Host.SceneBuilt -= hook; }
		Host.Run(seconds);
	}

	/// <summary>Runs a command and checks that it answered ok; returns its output.</summary>
	public string Do(string command)
	{
		string answer = Shell.Execute(command);
		Assert.EndsWith("ok", answer.TrimEnd());
		return answer;
	}

	public static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }

	public static bool Shown(string path) { GameObject go = Shell.Find(path); return go != null && go.activeInHierarchy; }

	/// <summary>The same prefs file seen by a second launch: objects gone, prefs read again from the file.</summary>
	public void Relaunch()
	{
		Host.Reset();
		PlayerPrefs.FilePath = prefsFile;
	}

	public void Dispose()
	{
		Host.Reset();
		if (File.Exists(prefsFile)) File.Delete(prefsFile);
	}
}
