using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Saved values over PlayerPrefs. Missing keys read as 0, false or "". There is one store:
/// onlyLocalSave marks values that must stay on this device, and every read sees every value
/// whatever the flag was when it was written.
/// </summary>
public static class VoRemember {
	public const string kCurrentVersion = "1.0.2";

	public static bool onlyLocalSave = false;

	// Both are set by Load.
	public static bool firstRun = false;
	public static bool newVersion = false;

	private const string kCryptoPrefix = "Crypto_";

	// FirstScene stores the version at the end of the first start.
	public static void Load() {
		firstRun = !PlayerPrefs.HasKey("Version");
		newVersion = String("Version") != kCurrentVersion;
	}

	public static void Clear() {
		PlayerPrefs.DeleteAll();
	}

	public static void Flush() {
		PlayerPrefs.Save();
	}

	public static void Forget(string key) {
		PlayerPrefs.DeleteKey(key);
	}

	public static int Int(string key) {
		return PlayerPrefs.GetInt(key, 0);
	}

	public static void Int(string key, int value) {
		PlayerPrefs.SetInt(key, value);
	}

	public static bool Bool(string key) {
		return PlayerPrefs.GetInt(key, 0) != 0;
	}

	public static void Bool(string key, bool value) {
		PlayerPrefs.SetInt(key, value ? 1 : 0);
	}

	public static string String(string key) {
		return PlayerPrefs.GetString(key, string.Empty);
	}

	public static void String(string key, string value) {
		PlayerPrefs.SetString(key, value);
	}

	// Kept apart from Int under the same name, stored as a plain int.
	public static int CryptoInt(string key) {
		return PlayerPrefs.GetInt(kCryptoPrefix + key, 0);
	}

	public static void CryptoInt(string key, int value) {
		PlayerPrefs.SetInt(kCryptoPrefix + key, value);
	}

	/// <summary>
	/// The whole generator in one string: "copies|items|bag|position", lists comma separated.
	/// A missing key reads as an empty list.
	/// </summary>
	public static PseudoList<int> PseudoListInt(string key) {
		string[] parts = String(key).Split('|');
		if(parts.Length < 4) {
			return new PseudoList<int>(1);
		}
		PseudoList<int> list = new PseudoList<int>(int.Parse(parts[0]));
		list.items = ParseInts(parts[1]);
		list.bag = ParseInts(parts[2]);
		list.position = int.Parse(parts[3]);
		return list;
	}

	public static void PseudoListInt(string key, PseudoList<int> value) {
		String(key, value.copies + "|" + JoinInts(value.items) + "|" + JoinInts(value.bag) + "|" + value.position);
	}

	/// <summary>
	/// Before 1.0.2 only the bag was saved, as a comma list of its items, drawn from the start. The
	/// bag becomes the item list with one copy, so refilled bags keep the same mix.
	/// </summary>
	public static PseudoList<int> PseudoListIntOld(string key) {
		PseudoList<int> list = new PseudoList<int>(1);
		list.items = ParseInts(String(key));
		list.bag = new List<int>(list.items);
		return list;
	}

	private static List<int> ParseInts(string text) {
		List<int> values = new List<int>();
		foreach(string s in text.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)) {
			values.Add(int.Parse(s));
		}
		return values;
	}

	private static string JoinInts(List<int> values) {
		return string.Join(",", values.ConvertAll(v => v.ToString()).ToArray());
	}
}
