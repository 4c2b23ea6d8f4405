// Stand-in for the Unity engine (UnityEngine.QualitySettings): plain values, nothing is rendered.
namespace UnityEngine {
	public sealed class QualitySettings {
		public static int vSyncCount { get; set; } = 1;
	}
}
