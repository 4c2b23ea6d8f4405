// Stand-in for the Unity engine (UnityEngine.TextAnchor): the enum, with Unity's values.
namespace UnityEngine {
	public enum TextAnchor {
		UpperLeft,
		UpperCenter,
		UpperRight,
		MiddleLeft,
		MiddleCenter,
		MiddleRight,
		LowerLeft,
		LowerCenter,
		LowerRight
	}
}
