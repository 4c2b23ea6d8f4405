// Stand-in for the Unity engine (UnityEngine.TextAlignment): the enum, with Unity's values.
namespace UnityEngine {
	public enum TextAlignment {
		Left,
		Center,
		Right
	}
}
