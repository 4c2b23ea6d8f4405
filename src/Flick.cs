using UnityEngine;

/// <summary>
/// A fast swipe, reported on the one frame it is detected. vector is the distance covered in
/// screen pixels over VoInput's flick window (the last 0.15 s), dir the same normalised.
/// </summary>
public class Flick {
	// Where the touch that made the flick started, in screen pixels.
	public Vector2 startPos;
	public Vector2 vector;
	public Vector2 dir;

	// True when the flick was made by lifting the finger, false when found mid-drag.
	public bool onRelease;

	// Hidden from later readers for the rest of this frame.
	public bool consumed;
}
