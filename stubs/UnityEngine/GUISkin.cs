// Stand-in for the Unity engine (UnityEngine.GUISkin): plain data, renders nothing.
namespace UnityEngine {
	public sealed class GUISkin : Object {
		public GUIStyle label = new GUIStyle { name = "label", wordWrap = true };
		public GUIStyle button = new GUIStyle { name = "button", alignment = TextAnchor.MiddleCenter };
		public GUIStyle box = new GUIStyle { name = "box", alignment = TextAnchor.UpperCenter };

		public GUISkin() {
			name = "";
		}
	}
}
