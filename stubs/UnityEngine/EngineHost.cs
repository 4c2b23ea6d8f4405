// Stand-in for the Unity engine: not Unity API, the host's and the tests' control surface (frames, scenes, prefabs, input).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine;

public static class EngineHost {
	static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
	static string m_prefsPath = Path.Combine(Path.GetTempPath(), "unity-standin-playerprefs.txt");

	public static string prefsPath {
		get { return m_prefsPath; }
		set {
			m_prefsPath = value;
			PlayerPrefs.Forget();
		}
	}

	public static string resourcesRoot { get; } = Path.Combine(AppContext.BaseDirectory, "Resources");
	public static bool isDebugBuild { get; set; }

	// Everything goes without messages; scene builders and settings stay.
	public static void Reset() {
		Engine.Reset();
		Time.Reset();
		Input.Reset();
		Resources.prefabs.Clear();
		Resources.loaded.Clear();
		PlayerPrefs.Forget();
	}

	public static void Frame() {
		Engine.Frame();
	}

	public static void Frames(int n) {
		for (int i = 0; i < n; i++) Engine.Frame();
	}

	public static void Seconds(float s) {
		Frames((int)Math.Ceiling(s * 60 - 1e-3));
	}

	public static void SetScreen(int width, int height, float dpi) {
		Screen.s_width = width;
		Screen.s_height = height;
		Screen.s_dpi = dpi;
		Screen.orientation = width > height ? ScreenOrientation.LandscapeLeft : ScreenOrientation.Portrait;
	}

	public static void RegisterScene(string name, Action build) {
		scenes[name] = build;
	}

	internal static Action SceneBuilder(string name) {
		if (scenes.TryGetValue(name, out Action build)) return build;
		Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
		return null;
	}

	public static void RegisterPrefab(string path, Object asset) {
		Resources.prefabs[path] = asset;
	}

	public static GameObject CreateAsset(string name, params System.Type[] components) {
		var go = new GameObject(name) { assetFlag = true };
		foreach (System.Type t in components) go.AddComponent(t);
		return go;
	}

	public static IEnumerable<GameObject> SceneObjects() {
		return Engine.gameObjects.FindAll(go => !go.destroyed && !go.isAsset);
	}

	public static void PressKey(KeyCode key) {
		Input.queuedKeys.Add(key);
		Engine.guiEvents.Add(new Event { type = EventType.KeyDown, keyCode = key });
	}

	public static void TypeText(string text) {
		foreach (char c in text) Engine.guiEvents.Add(new Event { type = EventType.KeyDown, keyCode = KeyCode.None, character = c });
	}

	public static void TouchDown(Vector2 screenPx) {
		Input.queuedTouches.Add((TouchPhase.Began, screenPx));
	}

	public static void TouchMove(Vector2 screenPx) {
		Input.queuedTouches.Add((TouchPhase.Moved, screenPx));
	}

	public static void TouchUp(Vector2 screenPx) {
		Input.queuedTouches.Add((TouchPhase.Ended, screenPx));
	}

	public static void Click(Vector2 guiPx) {
		GUI.pendingClick = guiPx;
	}

	public static void Quit() {
		Engine.SendToActive("OnApplicationQuit");
		PlayerPrefs.Save();
	}

	public static void Pause(bool paused) {
		Engine.SendToActive("OnApplicationPause", paused);
	}
}
