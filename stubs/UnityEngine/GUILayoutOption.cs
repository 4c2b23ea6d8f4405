// Stand-in for the Unity engine (UnityEngine.GUILayoutOption): a fixed width or height for one control.
namespace UnityEngine {
	public sealed class GUILayoutOption {
		internal readonly bool isHeight;
		internal readonly float value;

		internal GUILayoutOption(bool isHeight, float value) {
			this.isHeight = isHeight;
			this.value = value;
		}
	}
}
