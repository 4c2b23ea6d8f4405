// Stand-in for the Unity engine (Input, KeyCode, Touch): keys and one finger fed by the host, edges last one frame.
using System;
using System.Collections.Generic;

namespace UnityEngine;

public enum KeyCode {
	None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
	Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
	A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
	Delete = 127, KeypadEnter = 271, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
	Mouse0 = 323, Mouse1, Mouse2
}

public enum TouchPhase {
	Began, Moved, Stationary, Ended, Canceled
}

public struct Touch {
	public int fingerId { get; set; }
	public Vector2 position { get; set; }
	public Vector2 rawPosition { get; set; }
	public Vector2 deltaPosition { get; set; }
	public float deltaTime { get; set; }
	public int tapCount { get; set; }
	public TouchPhase phase { get; set; }
}

public static class Input {
	static readonly Dictionary<string, KeyCode> names = new Dictionary<string, KeyCode> {
		{ "left", KeyCode.LeftArrow }, { "right", KeyCode.RightArrow }, { "up", KeyCode.UpArrow }, { "down", KeyCode.DownArrow },
		{ "escape", KeyCode.Escape }, { "return", KeyCode.Return }, { "enter", KeyCode.KeypadEnter }, { "backspace", KeyCode.Backspace },
		{ "space", KeyCode.Space }, { "tab", KeyCode.Tab }, { "delete", KeyCode.Delete }
	};
	internal static readonly List<KeyCode> queuedKeys = new List<KeyCode>();
	internal static readonly List<(TouchPhase phase, Vector2 pos)> queuedTouches = new List<(TouchPhase, Vector2)>();
	static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
	static bool buttonDown, buttonUp, buttonHeld;
	static Vector2 pointer;
	static Touch[] currentTouches = new Touch[0];

	public static bool multiTouchEnabled { get; set; } = true;

	public static bool anyKeyDown {
		get { return keysDown.Count > 0 || buttonDown; }
	}

	public static Vector3 mousePosition {
		get { return pointer; }
	}

	public static int touchCount {
		get { return currentTouches.Length; }
	}

	public static Touch[] touches {
		get { return (Touch[])currentTouches.Clone(); }
	}

	public static Touch GetTouch(int index) {
		return currentTouches[index];
	}

	static KeyCode FromName(string name) {
		if (names.TryGetValue(name, out KeyCode key)) return key;
		if (name.Length == 1 && char.IsLetterOrDigit(name[0])) return (KeyCode)char.ToLowerInvariant(name[0]);
		throw new ArgumentException("Input Key named: " + name + " is unknown");
	}

	public static bool GetKeyDown(string name) {
		return GetKeyDown(FromName(name));
	}

	public static bool GetKeyDown(KeyCode key) {
		return key >= KeyCode.Mouse0 ? GetMouseButtonDown(key - KeyCode.Mouse0) : keysDown.Contains(key);
	}

	public static bool GetKey(string name) {
		return GetKey(FromName(name));
	}

	// A pressed key is held for the frame of its press only.
	public static bool GetKey(KeyCode key) {
		return key >= KeyCode.Mouse0 ? GetMouseButton(key - KeyCode.Mouse0) : keysDown.Contains(key);
	}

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
		Vector2 previous = pointer;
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
				previous = pos;
			}
			else if (phase == TouchPhase.Ended && buttonHeld) {
				buttonUp = true;
				buttonHeld = false;
			}
		}
		if (!buttonHeld && !buttonUp) {
			currentTouches = new Touch[0];
			return;
		}
		TouchPhase now = buttonDown ? TouchPhase.Began : buttonUp ? TouchPhase.Ended : pointer != previous ? TouchPhase.Moved : TouchPhase.Stationary;
		currentTouches = new[] { new Touch { fingerId = 0, position = pointer, rawPosition = pointer, deltaPosition = pointer - previous, deltaTime = Time.unscaledDeltaTime, tapCount = 1, phase = now } };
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
		currentTouches = new Touch[0];
	}
}
