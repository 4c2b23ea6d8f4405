using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Touch gestures from the mouse/touch input: the slide of the finger that is down (or lifted this
/// frame), flicks (fast swipes) and taps (a touch lifted without moving). Brought up to date on the
/// first use in each frame, so no scene object is needed. A consumed gesture is hidden from every
/// later reader in the same frame and shows again the next frame. Distances are fractions of the
/// screen's short side.
/// </summary>
public static class VoInput {
	// A touch counts as moved once it is this far from where it started.
	private const float kMoveDistance = 0.02f;
	// A flick is at least this far covered within kFlickTime seconds.
	private const float kFlickDistance = 0.1f;
	private const float kFlickTime = 0.15f;

	// While true no gestures are reported, and a touch already down is ignored until it lifts.
	public static bool disabled = false;

	private static int lastFrame = -1;
	private static Slide current;
	private static bool ignoreTouch;
	private static List<Flick> flicks = new List<Flick>();
	private static List<Vector2> history = new List<Vector2>();
	private static List<float> historyTimes = new List<float>();

	public static TouchArray GetSlides() {
		Refresh();
		TouchArray result = new TouchArray();
		if (!disabled && current != null && !current.consumed) {
			result.Add(current);
		}
		return result;
	}

	public static TouchArray GetFlicks() {
		Refresh();
		TouchArray result = new TouchArray();
		if (!disabled) {
			for (int i = 0; i < flicks.Count; i ++) {
				if (!flicks[i].consumed) {
					result.Add(flicks[i]);
				}
			}
		}
		return result;
	}

	/// <summary>
	/// A tap is the ended slide of a touch that never moved, so consuming that slide hides the tap.
	/// </summary>
	public static TouchArray GetTaps() {
		Refresh();
		TouchArray result = new TouchArray();
		if (!disabled && current != null && !current.consumed && current.state == SlideState.END && !current.moved) {
			result.Add(current);
		}
		return result;
	}

	public static void Consume(object gesture) {
		Refresh();
		Slide slide = gesture as Slide;
		if (slide != null) {
			slide.consumed = true;
		}
		Flick flick = gesture as Flick;
		if (flick != null) {
			flick.consumed = true;
		}
	}

	public static void ConsumeAll() {
		Refresh();
		if (current != null) {
			current.consumed = true;
		}
		for (int i = 0; i < flicks.Count; i ++) {
			flicks[i].consumed = true;
		}
	}

	/// <summary>
	/// Screen pixels to the world position under them on the game plane (z = 0), through the main
	/// camera.
	/// </summary>
	public static Vector3 WorldPos(Vector2 screenPos) {
		Vector3 world = Camera.main.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, 0f));
		world.z = 0f;
		return world;
	}

	private static void Refresh() {
		int frame = Time.frameCount;
		if (frame == lastFrame) {
			return;
		}
		// The frame count going back means the engine was reset: nothing carries over.
		if (frame < lastFrame) {
			current = null;
			ignoreTouch = false;
		}
		lastFrame = frame;
		flicks.Clear();
		if (current != null) {
			current.consumed = false;
			if (current.state == SlideState.END) {
				current = null;
			}
		}

		if (disabled) {
			current = null;
			ignoreTouch = Input.GetMouseButton(0);
			return;
		}

		bool down = Input.GetMouseButtonDown(0);
		bool held = Input.GetMouseButton(0);
		bool up = Input.GetMouseButtonUp(0);
		Vector2 pos = Input.mousePosition;

		if (down) {
			ignoreTouch = false;
			Begin(pos);
		} else if (ignoreTouch) {
			ignoreTouch = held;
			return;
		} else if (current == null) {
			// A press made on a frame nobody read still starts a slide, from where the finger is.
			if (!held) {
				return;
			}
			Begin(pos);
		} else if (held || up) {
			current.prevPos = current.curPos;
			current.curPos = pos;
			current.state = SlideState.MOVE;
			history.Add(pos);
			historyTimes.Add(Time.realtimeSinceStartup);
		} else {
			// Lifted on a frame nobody read: the slide is dropped without an END.
			current = null;
			return;
		}
		if (up) {
			current.state = SlideState.END;
		}

		float unit = Mathf.Min(Screen.width, Screen.height);
		if (!current.moved && (current.curPos - current.startPos).magnitude >= kMoveDistance * unit) {
			current.moved = true;
		}

		float now = Time.realtimeSinceStartup;
		while (historyTimes.Count > 1 && now - historyTimes[0] > kFlickTime) {
			history.RemoveAt(0);
			historyTimes.RemoveAt(0);
		}
		Vector2 covered = pos - history[0];
		if (covered.magnitude >= kFlickDistance * unit) {
			// Mid-drag a touch flicks once; lifting the finger fast always flicks.
			if (up || !current.flick) {
				Flick flick = new Flick();
				flick.startPos = current.startPos;
				flick.vector = covered;
				flick.dir = covered.normalized;
				flick.onRelease = up;
				flicks.Add(flick);
				current.flick = true;
			}
		}
	}

	private static void Begin(Vector2 pos) {
		current = new Slide();
		current.startPos = pos;
		current.prevPos = pos;
		current.curPos = pos;
		current.state = SlideState.BEGIN;
		history.Clear();
		historyTimes.Clear();
		history.Add(pos);
		historyTimes.Add(Time.realtimeSinceStartup);
	}
}
