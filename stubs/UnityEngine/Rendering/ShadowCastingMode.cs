// Stand-in for the Unity engine (UnityEngine.Rendering.ShadowCastingMode): the enum, with Unity's values.
namespace UnityEngine.Rendering {
	public enum ShadowCastingMode {
		Off,
		On
	}
}
