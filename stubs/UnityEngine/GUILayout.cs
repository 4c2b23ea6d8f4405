// Stand-in for the Unity engine (UnityEngine.GUILayout): each control takes the next row of its area.
using System.Collections.Generic;

namespace UnityEngine {
	public class GUILayout {
		const float rowHeight = 30f;

		class Area {
			public Rect rect;
			public float cursor;
		}

		static readonly Stack<Area> areas = new Stack<Area>();
		static Area screen;
		static Event screenEvent;

		internal static void Reset() {
			areas.Clear();
			screen = null;
		}

		// The innermost area; outside every area, the whole screen, laid out afresh for each GUI event.
		static Area current {
			get {
				if (areas.Count > 0) {
					return areas.Peek();
				}
				if (screen == null || screenEvent != Event.current) {
					screen = new Area { rect = new Rect(0f, 0f, Screen.width, Screen.height) };
					screenEvent = Event.current;
				}
				return screen;
			}
		}

		static Rect NextRow() {
			Area area = current;
			Rect row = new Rect(area.rect.x, area.rect.y + area.cursor, area.rect.width, rowHeight);
			area.cursor += rowHeight;
			return row;
		}

		public static void BeginArea(Rect screenRect) {
			Rect outer = current.rect;
			areas.Push(new Area { rect = new Rect(outer.x + screenRect.x, outer.y + screenRect.y, screenRect.width, screenRect.height) });
		}

		public static void EndArea() {
			if (areas.Count > 0) {
				areas.Pop();
			}
		}

		public static Vector2 BeginScrollView(Vector2 scrollPosition, GUIStyle style) {
			return scrollPosition;
		}

		public static void EndScrollView() {
		}

		public static void Label(string text) {
			GUI.Label(NextRow(), text);
		}

		public static bool Button(string text) {
			return GUI.Button(NextRow(), text);
		}
	}
}
