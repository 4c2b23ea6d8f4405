// Stand-in for the Unity engine (UnityEngine.DeviceType): the enum, with Unity's values.
namespace UnityEngine {
	public enum DeviceType {
		Desktop = 3
	}
}
