// Stand-in for the Unity engine (UnityEngine.TouchScreenKeyboardType): the enum, with Unity's values.
namespace UnityEngine {
	public enum TouchScreenKeyboardType {
		Default
	}
}
