// Stand-in for the Unity engine (UnityEngine.GUIStyle): plain data, renders nothing.
namespace UnityEngine {
	public class GUIStyle {
		public string name = "";
		public int fontSize;
		public GUIStyleState normal = new GUIStyleState();
		public TextAnchor alignment;
		public bool wordWrap;

		public GUIStyle() {
		}

		public GUIStyle(GUIStyle other) {
			name = other.name;
			fontSize = other.fontSize;
			normal = new GUIStyleState { textColor = other.normal.textColor, background = other.normal.background };
			alignment = other.alignment;
			wordWrap = other.wordWrap;
		}

		public static implicit operator GUIStyle(string str) {
			return new GUIStyle { name = str };
		}
	}
}
