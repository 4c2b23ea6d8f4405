using UnityEngine;

public static class MagicNumbers {
	// Parking spot for objects that must be out of every camera's view.
	public static readonly Vector2 kVeryFarAway = new Vector2(10000f, 10000f);
}
