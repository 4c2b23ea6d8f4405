// Stand-in for the Unity engine (Input, KeyCode, TouchPhase): keys and one finger fed by the host, edges last one frame.
using System;
using System.Collections.Generic;

namespace UnityEngine;

public enum KeyCode {
	None = 0, Backspace = 8, Return = 13, Escape = 27,
	UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276
}

public enum TouchPhase {
	Began, Moved, Ended
}

public static class Input {
	/// <summary>
	/// Only these seven names are known in this stub, so any other name throws from FromName; Unity
	/// accepts many more key names.
	/// </summary>
	static readonly Dictionary<string, KeyCode> names = new Dictionary<string, KeyCode> {
		{ "left", KeyCode.LeftArrow }, { "right", KeyCode.RightArrow }, { "up", KeyCode.UpArrow }, { "down", KeyCode.DownArrow },
		{ "escape", KeyCode.Escape }, { "return", KeyCode.Return }, { "backspace", KeyCode.Backspace }
	};
	internal static readonly List<KeyCode> queuedKeys = new List<KeyCode>();
	internal static readonly List<(TouchPhase phase, Vector2 pos)> queuedTouches = new List<(TouchPhase, Vector2)>();
	static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
	static bool buttonDown, buttonUp, buttonHeld;
	static Vector2 pointer;

	public static bool anyKeyDown {
		get { return keysDown.Count > 0 || buttonDown; }
	}

	public static Vector3 mousePosition {
		get { return pointer; }
	}

	static KeyCode FromName(string name) {
		if (names.TryGetValue(name, out KeyCode key)) return key;
		throw new ArgumentException("Input Key named: " + name + " is unknown");
	}

	public static bool GetKeyDown(string name) {
		return GetKeyDown(FromName(name));
	}

	public static bool GetKeyDown(KeyCode key) {
		return keysDown.Contains(key);
	}

	/// <summary>
	/// Only button 0 is ever reported, here and in the two methods below, and it is fed by the
	/// host's touches; Unity also reports mouse buttons 1 and 2.
	/// </summary>
	public static bool GetMouseButtonDown(int button) {
		return button == 0 && buttonDown;
	}

	public static bool GetMouseButtonUp(int button) {
		return button == 0 && buttonUp;
	}

	public static bool GetMouseButton(int button) {
		return button == 0 && buttonHeld;
	}

	// Takes this frame's share of the host's queue: all keys, and touch events up to a second press or release.
	internal static void BeginFrame() {
		keysDown.UnionWith(queuedKeys);
		queuedKeys.Clear();
		bool edge = false;
		while (queuedTouches.Count > 0) {
			(TouchPhase phase, Vector2 pos) = queuedTouches[0];
			if (phase != TouchPhase.Moved) {
				if (edge) break;
				edge = true;
			}
			queuedTouches.RemoveAt(0);
			pointer = pos;
			if (phase == TouchPhase.Began) {
				buttonDown = buttonHeld = true;
			}
			else if (phase == TouchPhase.Ended && buttonHeld) {
				buttonUp = true;
				buttonHeld = false;
			}
		}
	}

	internal static void EndFrame() {
		keysDown.Clear();
		buttonDown = buttonUp = false;
	}

	internal static void Reset() {
		queuedKeys.Clear();
		queuedTouches.Clear();
		EndFrame();
		buttonHeld = false;
		pointer = Vector2.zero;
	}
}
