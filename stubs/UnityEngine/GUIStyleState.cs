// Stand-in for the Unity engine (UnityEngine.GUIStyleState): plain data, renders nothing.
namespace UnityEngine {
	public sealed class GUIStyleState {
		public Color textColor = Color.black;
	}
}
