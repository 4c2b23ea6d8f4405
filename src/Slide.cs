using UnityEngine;

/// <summary>
/// One touch drag, from the frame the finger lands to the frame it lifts. Positions are screen
/// pixels (origin bottom-left); VoInput.WorldPos turns them into world positions. The same object
/// is updated in place every frame, so a reader may keep it.
/// </summary>
public class Slide {
	public Vector2 startPos;
	public Vector2 prevPos;
	public Vector2 curPos;

	public SlideState state;

	// Set once the touch has gone further than VoInput's move threshold from startPos; stays set.
	public bool moved;

	// Set once the touch has made a flick.
	public bool flick;

	// Hidden from later readers for the rest of this frame.
	public bool consumed;
}
