// Stand-in for the Unity engine (UnityEngine.EventType): the enum, with Unity's values.
namespace UnityEngine {
	public enum EventType {
		KeyDown = 4,
		KeyUp = 5,
		Repaint = 7,
		Ignore = 11
	}
}
