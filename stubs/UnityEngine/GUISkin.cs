// Stand-in for the Unity engine (UnityEngine.GUISkin): plain data, renders nothing.
namespace UnityEngine {
	public sealed class GUISkin : Object {
		public GUIStyle label = new GUIStyle();
		public GUIStyle button = new GUIStyle();

		public GUISkin() {
			name = "";
		}
	}
}
