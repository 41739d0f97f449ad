// Stand-in for the Unity engine's platform parts (Time, Screen, Input, Application, PlayerPrefs,
// TextAsset, audio, inspector attributes and small enums), written for this project. Time and
// input come from Host; player prefs live in a text file; audio only records what plays.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class Time
	{
		internal static double timeD;

		public static float time => (float)timeD;
		public static float deltaTime { get; internal set; }
		internal static int frameCount;
	}

	public static class Screen
	{
		/// <summary>
		/// Width and height are fixed at 1080 by 1920 here and can be set by code, unlike Unity,
		/// where Screen.width and Screen.height are read-only and report the real display.
		/// </summary>
		public static int width { get; set; } = 1080;
		public static int height { get; set; } = 1920;
	}

	public static class Input
	{
		public static Vector3 mousePosition => Host.MousePosition;

		/// <summary>1 while the host holds a pointer down, else 0.</summary>
		public static int touchCount => Host.pointerDown ? 1 : 0;
	}

	public enum SystemLanguage { English, French, German, Italian, Spanish, Portuguese, Unknown }

	public static class Application
	{
		/// <summary>The folder the game's data files are read from (data/ under the current folder unless set).</summary>
		public static string dataPath { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "data");

		/// <summary>
		/// Always English in this stub, unlike Unity, which reports the device's language.
		/// </summary>
		public static SystemLanguage systemLanguage => SystemLanguage.English;

		/// <summary>
		/// Only prints the address to the console, unlike Unity, which hands it to the system to
		/// open.
		/// </summary>
		public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }

		/// <summary>Loads the host's registered scene at the next frame.</summary>
		public static AsyncOperation LoadLevelAdditiveAsync(int index)
		{
			var op = new AsyncOperation();
			Host.sceneRequests.Add((index, op));
			return op;
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
	}

	/// <summary>Kept in the file FilePath, read on first use and written on every change.</summary>
	public static class PlayerPrefs
	{
		static string filePath = "playerprefs.txt";
		static Dictionary<string, (char type, string value)> values;

		public static string FilePath
		{
			get { return filePath; }
			set { filePath = value; values = null; }
		}

		static Dictionary<string, (char type, string value)> Values
		{
			get
			{
				if (values != null) return values;
				values = new Dictionary<string, (char, string)>();
				if (File.Exists(filePath))
				{
					foreach (string line in File.ReadAllLines(filePath))
					{
						string[] f = line.Split('\t');
						if (f.Length == 3 && f[0].Length == 1) values[Unescape(f[1])] = (f[0][0], Unescape(f[2]));
					}
				}
				return values;
			}
		}

		static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");

		static string Unescape(string s)
		{
			var sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
				char c = s[++i];
				sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
			}
			return sb.ToString();
		}

		static void Set(string key, char type, string value)
		{
			Values[key] = (type, value);
			Save();
		}

		static bool TryGet(string key, char type, out string value)
		{
			value = null;
			if (!Values.TryGetValue(key, out var v) || v.type != type) return false;
			value = v.value;
			return true;
		}

		public static void SetInt(string key, int value) { Set(key, 'i', value.ToString(CultureInfo.InvariantCulture)); }
		public static void SetFloat(string key, float value) { Set(key, 'f', value.ToString("R", CultureInfo.InvariantCulture)); }
		public static void SetString(string key, string value) { Set(key, 's', value ?? string.Empty); }

		public static int GetInt(string key, int defaultValue = 0) => TryGet(key, 'i', out string v) ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
		public static float GetFloat(string key, float defaultValue = 0f) => TryGet(key, 'f', out string v) ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
		public static string GetString(string key, string defaultValue = "") => TryGet(key, 's', out string v) ? v : defaultValue;

		public static bool HasKey(string key) => Values.ContainsKey(key);

		public static void Save()
		{
			var lines = new List<string>();
			foreach (var pair in Values) lines.Add(pair.Value.type + "\t" + Escape(pair.Key) + "\t" + Escape(pair.Value.value));
			File.WriteAllLines(filePath, lines);
		}
	}

	public class TextAsset : Object
	{
		public TextAsset(string text) { this.text = text; }

		public string text { get; }
	}

	public sealed class AudioClip : Object
	{
		public float length { get; private set; }

		AudioClip() { }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
			=> new AudioClip { name = name, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
	}

	/// <summary>No sound device: every clip started is appended to Played (its name).</summary>
	public sealed class AudioSource : Behaviour
	{
		public static readonly List<string> Played = new List<string>();

		[SerializeField] AudioClip m_Clip;
		[SerializeField] float m_Volume = 1f;
		[SerializeField] bool m_Loop;
		bool playing;
		float playStart;

		public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
		public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
		public bool loop { get { return m_Loop; } set { m_Loop = value; } }

		/// <summary>True from Play until Stop, or until the clip's length has passed when not looping.</summary>
		public bool isPlaying => playing && m_Clip != null && (m_Loop || Time.time - playStart < m_Clip.length);

		public void Play()
		{
			if (m_Clip == null) return;
			playing = true;
			playStart = Time.time;
			Played.Add(m_Clip.name);
		}

		public void Stop() { playing = false; }

		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			if (clip != null) Played.Add(clip.name);
		}
	}

	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public sealed class HeaderAttribute : Attribute
	{
		/// <summary>
		/// The header text is dropped here, unlike Unity's HeaderAttribute, which keeps it in its
		/// header field; SpaceAttribute below drops its height in the same way.
		/// </summary>
		public HeaderAttribute(string header) { }
	}

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public sealed class SpaceAttribute : Attribute
	{
		public SpaceAttribute(float height) { }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		internal readonly Type m_Type0;

		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}
}
