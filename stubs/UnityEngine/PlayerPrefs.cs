// Stand-in for the Unity engine (UnityEngine.PlayerPrefs): one text file (kind, key, value a line), read at first use.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine;

public static class PlayerPrefs {
	static Dictionary<string, object> values;

	static Dictionary<string, object> Values {
		get {
			if (values != null) return values;
			values = new Dictionary<string, object>();
			if (!File.Exists(EngineHost.prefsPath)) return values;
			foreach (string line in File.ReadAllLines(EngineHost.prefsPath)) {
				string[] parts = line.Split('\t');
				if (parts.Length != 3) continue;
				string key = Unescape(parts[1]), text = Unescape(parts[2]);
				if (parts[0] == "i") values[key] = int.Parse(text, CultureInfo.InvariantCulture);
				else if (parts[0] == "f") values[key] = float.Parse(text, CultureInfo.InvariantCulture);
				else values[key] = text;
			}
			return values;
		}
	}

	// Drops what was read, so the next use reads the file again.
	internal static void Forget() {
		values = null;
	}

	static string Escape(string s) {
		return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
	}

	static string Unescape(string s) {
		var sb = new StringBuilder();
		for (int i = 0; i < s.Length; i++) {
			char c = s[i];
			if (c == '\\' && i + 1 < s.Length) {
				c = s[++i];
				c = c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c;
			}
			sb.Append(c);
		}
		return sb.ToString();
	}

	public static void Save() {
		var sb = new StringBuilder();
		foreach (KeyValuePair<string, object> pair in Values) {
			string kind = pair.Value is int ? "i" : pair.Value is float ? "f" : "s";
			string text = pair.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : System.Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
			sb.Append(kind).Append('\t').Append(Escape(pair.Key)).Append('\t').Append(Escape(text)).Append('\n');
		}
		string dir = Path.GetDirectoryName(Path.GetFullPath(EngineHost.prefsPath));
		Directory.CreateDirectory(dir);
		File.WriteAllText(EngineHost.prefsPath, sb.ToString());
	}

	public static bool HasKey(string key) {
		return Values.ContainsKey(key);
	}

	public static void DeleteKey(string key) {
		Values.Remove(key);
	}

	public static void DeleteAll() {
		Values.Clear();
	}

	public static int GetInt(string key, int defaultValue = 0) {
		return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
	}

	public static float GetFloat(string key, float defaultValue = 0) {
		return Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
	}

	public static string GetString(string key, string defaultValue = "") {
		return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
	}

	public static void SetInt(string key, int value) {
		Values[key] = value;
	}

	public static void SetFloat(string key, float value) {
		Values[key] = value;
	}

	public static void SetString(string key, string value) {
		Values[key] = value;
	}
}
