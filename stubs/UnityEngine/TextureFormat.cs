// Stand-in for the Unity engine (UnityEngine.TextureFormat): the enum, with Unity's values.
namespace UnityEngine {
	public enum TextureFormat {
		RGBA32 = 4,
		ARGB32 = 5
	}
}
