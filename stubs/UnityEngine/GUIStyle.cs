// Stand-in for the Unity engine (UnityEngine.GUIStyle): plain data, renders nothing.
namespace UnityEngine {
	public class GUIStyle {
		public int fontSize;
		public GUIStyleState normal = new GUIStyleState();

		public GUIStyle() {
		}

		public GUIStyle(GUIStyle other) {
			fontSize = other.fontSize;
			normal = new GUIStyleState { textColor = other.normal.textColor };
		}

		public static implicit operator GUIStyle(string str) {
			return new GUIStyle();
		}
	}
}
