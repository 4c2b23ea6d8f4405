// Stand-in for the Unity engine (UnityEngine.Event): the GUI event the host feeds to OnGUI.
namespace UnityEngine {
	public sealed class Event {
		public static Event current { get; set; }

		public EventType type = EventType.Ignore;
		public KeyCode keyCode;
		public char character;

		public bool isKey { get { return type == EventType.KeyDown || type == EventType.KeyUp; } }
	}
}
