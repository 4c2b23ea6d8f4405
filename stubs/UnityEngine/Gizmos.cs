// Stand-in for the Unity engine (UnityEngine.Gizmos): draws nothing.
namespace UnityEngine {
	public sealed class Gizmos {
		public static Color color { get; set; }

		public static void DrawLine(Vector3 from, Vector3 to) {
		}

		public static void DrawWireCube(Vector3 center, Vector3 size) {
		}
	}
}
