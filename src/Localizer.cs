using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's strings, read from Resources/Localization/English.txt (one `key=value` a line; `\n`
/// in a value is a line break). Only English strings exist, so every language shows them.
/// </summary>
public class Localizer : VoSingleton<Localizer> {
	private const string kPlaceholder = "{0}";
	
	public Language language = Language.English;
	
	private Dictionary<string, string> strings;
	
	public Language GetCurrentLanguage() {
		return language;
	}
	
	/// <summary>
	/// An unknown key comes back unchanged.
	/// </summary>
	public string GetTranslation(string key) {
		if (strings == null) {
			Load();
		}
		string value;
		if (strings.TryGetValue(key, out value)) {
			return value;
		}
		return key;
	}
	
	/// <summary>
	/// Puts value where the template holds {0}.
	/// </summary>
	public string Replace(string text, string value) {
		return text.Replace(kPlaceholder, value);
	}
	
	private void Load() {
		strings = new Dictionary<string, string>();
		TextAsset asset = Resources.Load<TextAsset>("Localization/English");
		string[] lines = asset.text.Split('\n');
		for (int i = 0; i < lines.Length; i++) {
			string line = lines[i].TrimEnd('\r');
			int split = line.IndexOf('=');
			if (split <= 0) {
				continue;
			}
			strings[line.Substring(0, split)] = line.Substring(split + 1).Replace("\\n", "\n");
		}
	}
}
