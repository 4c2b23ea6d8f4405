// Stand-in for the Unity engine (UnityEngine.TextAnchor): the enum, with Unity's values.
namespace UnityEngine {
	public enum TextAnchor {
		UpperLeft,
		MiddleLeft = 3
	}
}
