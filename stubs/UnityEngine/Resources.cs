// Stand-in for the Unity engine (UnityEngine): Resources (registered assets and files under the
// resources folder), TextAsset, PlayerPrefs (kept in persistentDataPath/PlayerPrefs.json), Debug.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		byte[] data = new byte[0];
		public TextAsset() { }
		// Not Unity 4's: lets a host make a text asset.
		public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text ?? ""); }
		internal static TextAsset FromBytes(string name, byte[] bytes) { TextAsset t = new TextAsset(); t.name = name; t.data = bytes; return t; }
		public string text
		{
			get
			{
				int skip = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(data, skip, data.Length - skip);
			}
		}
		public byte[] bytes { get { return (byte[])data.Clone(); } }
		public override string ToString() { return text; }
	}

	public static class Resources
	{
		internal static string folder = "Resources";
		static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
		/// <summary>
		/// Only these three extensions are looked for on disk, while Unity also imports other text
		/// files, such as .xml or .csv, as TextAssets.
		/// </summary>
		static readonly string[] extensions = { ".txt", ".json", ".bytes" };

		internal static void ResetState(string resourcesFolder)
		{
			folder = resourcesFolder;
			registered.Clear();
			loaded.Clear();
		}
		internal static void Register(string path, Object asset) { registered[Norm(path)] = asset; }
		static string Norm(string path) { return path.Replace('\\', '/').Trim('/'); }

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static Object Load(string path, Type systemTypeInstance)
		{
			if (path == null) return null;
			path = Norm(path);
			Type type = systemTypeInstance ?? typeof(Object);
			Object asset;
			if (registered.TryGetValue(path, out asset) && asset != null) return Match(asset, type);
			string key = path + "|" + type.FullName;
			if (loaded.TryGetValue(key, out asset)) return asset;
			asset = LoadFile(path, type);
			if (asset != null) loaded[key] = asset;
			return asset;
		}

		static Object Match(Object asset, Type type)
		{
			if (type.IsInstanceOfType(asset)) return asset;
			GameObject go = asset as GameObject;
			if (go != null && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
			return null;
		}

		static Object LoadFile(string path, Type type)
		{
			if (string.IsNullOrEmpty(folder)) return null;
			bool wantsData = typeof(ScriptableObject).IsAssignableFrom(type) && type != typeof(ScriptableObject);
			if (!wantsData && !type.IsAssignableFrom(typeof(TextAsset))) return null;
			foreach (string ext in extensions)
			{
				string file = Path.Combine(folder, path + ext);
				if (!File.Exists(file)) continue;
				if (!wantsData) return TextAsset.FromBytes(Path.GetFileName(path), File.ReadAllBytes(file));
				ScriptableObject so = ScriptableObject.CreateRaw(type);
				so.name = Path.GetFileName(path);
				// A ScriptableObject is filled here from a JSON file, whereas Unity reads its own
				// serialized asset format.
				using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
					JsonFill.Fill(so, doc.RootElement);
				ScriptableObject.SendCreated(so);
				return so;
			}
			return null;
		}
	}

	public static class PlayerPrefs
	{
		static readonly Dictionary<string, int> ints = new Dictionary<string, int>();
		static readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		static readonly Dictionary<string, string> strings = new Dictionary<string, string>();

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { int v; return ints.TryGetValue(key, out v) ? v : defaultValue; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { string v; return strings.TryGetValue(key, out v) ? v : defaultValue; }
		/// <summary>
		/// Each SetInt and SetString writes the file at once through Save, whereas Unity keeps
		/// changes in memory until PlayerPrefs.Save or a normal quit.
		/// </summary>
		public static void SetInt(string key, int value) { Remove(key); ints[key] = value; Save(); }
		public static void SetString(string key, string value) { Remove(key); strings[key] = value ?? ""; Save(); }
		public static bool HasKey(string key) { return ints.ContainsKey(key) || floats.ContainsKey(key) || strings.ContainsKey(key); }
		static void Remove(string key) { ints.Remove(key); floats.Remove(key); strings.Remove(key); }

		public static void Save()
		{
			try
			{
				Directory.CreateDirectory(Application.persistentDataPath);
				string json = JsonSerializer.Serialize(new Dictionary<string, object> { { "ints", ints }, { "floats", floats }, { "strings", strings } });
				File.WriteAllText(FilePath, json);
			}
			catch (Exception e) { Debug.LogWarning("PlayerPrefs could not be saved: " + e.Message); }
		}

		internal static void Reload()
		{
			ints.Clear(); floats.Clear(); strings.Clear();
			if (!File.Exists(FilePath)) return;
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(FilePath)))
				{
					JsonElement e;
					if (doc.RootElement.TryGetProperty("ints", out e)) foreach (JsonProperty p in e.EnumerateObject()) ints[p.Name] = p.Value.GetInt32();
					if (doc.RootElement.TryGetProperty("floats", out e)) foreach (JsonProperty p in e.EnumerateObject()) floats[p.Name] = p.Value.GetSingle();
					if (doc.RootElement.TryGetProperty("strings", out e)) foreach (JsonProperty p in e.EnumerateObject()) strings[p.Name] = p.Value.GetString();
				}
			}
			catch (Exception e) { Debug.LogWarning("PlayerPrefs could not be read: " + e.Message); }
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Write(LogType.Log, message); }
		public static void LogWarning(object message) { Write(LogType.Warning, message); }
		public static void LogError(object message) { Write(LogType.Error, message); }
		public static void LogException(Exception exception) { Write(LogType.Exception, exception); }

		static void Write(LogType type, object message)
		{
			string text = message == null ? "Null" : message.ToString();
			// Messages go to standard output and standard error, not to Unity's console and log
			// file.
			if (type == LogType.Log) Console.Out.WriteLine(text);
			else Console.Error.WriteLine(type + ": " + text);
			string stack = message is Exception ? ((Exception)message).StackTrace ?? "" : "";
			Application.Report(message is Exception ? ((Exception)message).GetType().Name + ": " + ((Exception)message).Message : text, stack, type);
		}
	}
}
