// Stand-in for the Unity engine: the services that the game calls (Debug, Input, PlayerPrefs, Resources, Application,
// WWW, textures, sprites, audio as plain state, Canvas, CanvasGroup) and the inspector attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
	}

	public enum KeyCode { None = 0, Escape = 27, Space = 32 }

	/// <summary>Input as state that the host sets: a key press lasts one frame. No mouse button is held: the host
	/// delivers taps and drags as pointer events.</summary>
	public static class Input
	{
		internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
		public static int touchCount { get; set; }

		public static void PressKey(KeyCode key) { keys.Add(key); }
		public static bool GetKeyDown(KeyCode key) { return keys.Contains(key); }
		public static bool GetMouseButton(int button) { return false; }
	}

	/// <summary>Kept in the file playerprefs.txt under Application.persistentDataPath (read on first use), written by Save.</summary>
	public static class PlayerPrefs
	{
		internal static Dictionary<string, string> values;

		static string file { get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); } }

		static Dictionary<string, string> all
		{
			get
			{
				if (values == null)
				{
					values = new Dictionary<string, string>();
					if (File.Exists(file))
					{
						foreach (string line in File.ReadAllLines(file))
						{
							int tab = line.IndexOf('\t');
							if (tab > 0) values[line.Substring(0, tab)] = line.Substring(tab + 1);
						}
					}
				}
				return values;
			}
		}

		static string Get(string key) { string v; return all.TryGetValue(key, out v) ? v : null; }

		public static int GetInt(string key, int defaultValue = 0) { string v = Get(key); return v == null ? defaultValue : int.Parse(v); }
		public static float GetFloat(string key, float defaultValue = 0) { string v = Get(key); return v == null ? defaultValue : float.Parse(v, System.Globalization.CultureInfo.InvariantCulture); }
		public static string GetString(string key, string defaultValue = "") { return Get(key) ?? defaultValue; }
		public static void SetInt(string key, int value) { all[key] = value.ToString(); }
		public static void SetFloat(string key, float value) { all[key] = value.ToString(System.Globalization.CultureInfo.InvariantCulture); }
		public static void SetString(string key, string value) { all[key] = value.Replace("\n", " "); }
		public static bool HasKey(string key) { return all.ContainsKey(key); }

		public static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			var lines = new List<string>();
			foreach (var kv in all) lines.Add(kv.Key + "\t" + kv.Value);
			File.WriteAllLines(file, lines);
		}
	}

	public class TextAsset : Object
	{
		public string text { get; internal set; }
	}

	/// <summary>Text assets read from the Resources folder beside the program.</summary>
	public static class Resources
	{
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		public static Object Load(string path, Type type)
		{
			string file = Path.Combine(Application.dataPath, "Resources", path + ".txt");
			if (type != typeof(TextAsset) || !File.Exists(file)) return null;
			return new TextAsset { name = path, text = File.ReadAllText(file) };
		}
	}

	public static class Application
	{
		static string persistent = Path.Combine(Path.GetTempPath(), "game-save");

		/// <summary>The program's folder, where Resources/ lies.</summary>
		public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }

		/// <summary>The save folder, set by the host; setting it reads the player prefs again from there.</summary>
		public static string persistentDataPath
		{
			get { return persistent; }
			set { persistent = value; PlayerPrefs.values = null; }
		}

		public static string version { get { return "1.0"; } }
		public static bool isPlaying { get { return true; } }
		public static bool runInBackground { get; set; }

		public static void Quit() { Debug.Log("Application.Quit"); }
		public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
		public static void CaptureScreenshot(string filename) { Debug.Log("CaptureScreenshot " + filename); }

		public static AsyncOperation LoadLevelAdditiveAsync(int index)
		{
			AsyncOperation op = new AsyncOperation();
			Engine.LoadScene(index, op);
			return op;
		}
	}

	/// <summary>Does the request at once: file:// from disk, http and https with a short timeout (through
	/// HttpClient.DefaultProxy when one is set); error is set on failure.</summary>
	public class WWW
	{
		public string error { get; private set; }
		public byte[] bytes { get; private set; }
		public Dictionary<string, string> responseHeaders { get; private set; }
		public bool isDone { get { return true; } }
		public string text { get { return bytes == null ? string.Empty : System.Text.Encoding.UTF8.GetString(bytes); } }

		public Texture2D texture
		{
			get
			{
				if (bytes == null) return null;
				Texture2D t = new Texture2D(2, 2);
				t.LoadImage(bytes);
				return t;
			}
		}

		public WWW(string url)
		{
			responseHeaders = new Dictionary<string, string>();
			try
			{
				Uri uri = new Uri(url);
				if (uri.IsFile)
				{
					bytes = File.ReadAllBytes(uri.LocalPath);
					return;
				}
				using (HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(3) })
				using (HttpResponseMessage r = client.GetAsync(uri).GetAwaiter().GetResult())
				{
					foreach (var h in r.Headers) responseHeaders[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					foreach (var h in r.Content.Headers) responseHeaders[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					if (!r.IsSuccessStatusCode) error = (int)r.StatusCode + " " + r.ReasonPhrase;
					else bytes = r.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
				}
			}
			catch (Exception e)
			{
				error = e.Message;
			}
		}
	}

	public enum TextureFormat { ARGB32 = 5 }

	public class Texture : Object { }

	/// <summary>Keeps the image's bytes as they were loaded.</summary>
	public class Texture2D : Texture
	{
		byte[] data = new byte[0];

		public Texture2D(int width, int height) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) { }

		public bool LoadImage(byte[] data) { this.data = data; return true; }
		public byte[] EncodeToPNG() { return data; }
	}

	public class Sprite : Object { }

	public class AudioClip : Object
	{
		public float length { get; private set; }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, length = (float)lengthSamples / frequency };
		}
	}

	/// <summary>Plays nothing: a source is playing from Play until Stop or, unless it loops, until its clip's length has passed.</summary>
	public class AudioSource : Behaviour
	{
		float started;
		bool playing;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1;
		public bool loop { get; set; }
		public bool isPlaying { get { return playing && clip != null && (loop || Time.time - started < clip.length); } }

		public void Play() { playing = true; started = Time.time; }
		public void Stop() { playing = false; }
	}

	public class Canvas : Behaviour
	{
		public float scaleFactor { get; set; } = 1;
	}

	public class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1;
		public bool interactable { get; set; } = true;
		public bool blocksRaycasts { get; set; } = true;
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	public sealed class HeaderAttribute : Attribute
	{
		public HeaderAttribute(string header) { }
	}

	public sealed class SpaceAttribute : Attribute
	{
		public SpaceAttribute() { }
		public SpaceAttribute(float height) { }
	}

	public sealed class ExecuteInEditMode : Attribute { }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;

		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}
}
