// Stand-in for the Unity engine (UnityEngine.GUI): immediate-mode GUI that records what is drawn and answers host clicks.
using System.Collections.Generic;

namespace UnityEngine {
	public class GUI {
		static GUISkin s_skin;

		public static GUISkin skin {
			get {
				if (s_skin == null) {
					s_skin = new GUISkin();
				}
				return s_skin;
			}
		}

		public static Color contentColor { get; set; } = Color.white;
		public static bool enabled { get; set; } = true;

		// A click from the host in GUI pixels (origin top-left); the first enabled button under it takes it.
		internal static Vector2? pendingClick;

		// Texts drawn in the current frame's repaint pass (read by the host after the frame).
		public static List<string> drawnLabels = new List<string>();
		public static List<string> drawnButtons = new List<string>();

		internal static void BeginFrame() {
			drawnLabels.Clear();
			drawnButtons.Clear();
			contentColor = Color.white;
			enabled = true;
			GUILayout.Reset();
		}

		internal static void EndFrame() {
			pendingClick = null;
			Event.current = null;
			GUILayout.Reset();
		}

		// OnGUI runs once per event and once to repaint; what is drawn is recorded in the repaint pass only.
		static bool repainting {
			get { return Event.current == null || Event.current.type == EventType.Repaint; }
		}

		public static void Label(Rect position, string text) {
			Label(position, text, skin.label);
		}

		public static void Label(Rect position, string text, GUIStyle style) {
			if (repainting) {
				drawnLabels.Add(text);
			}
		}

		public static bool Button(Rect position, string text) {
			return Button(position, text, skin.button);
		}

		public static bool Button(Rect position, string text, GUIStyle style) {
			if (repainting) {
				drawnButtons.Add(text);
			}
			if (enabled && pendingClick.HasValue && position.Contains(pendingClick.Value)) {
				pendingClick = null;
				return true;
			}
			return false;
		}
	}
}
