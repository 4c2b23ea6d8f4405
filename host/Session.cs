using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace Host {
	/// <summary>
	/// The console's commands and its text screen. Run does one command the way a player would
	/// (keys, touches with frames between their steps), runs a short pause of frames, and returns
	/// the screen as text.
	/// </summary>
	public static class Session {
		public const float kPause = 0.75f;

		// The commands that press one key.
		static readonly Dictionary<string, KeyCode> keys = new Dictionary<string, KeyCode> {
			{ "left", KeyCode.LeftArrow }, { "right", KeyCode.RightArrow }, { "up", KeyCode.UpArrow },
			{ "down", KeyCode.DownArrow }, { "enter", KeyCode.Return }, { "back", KeyCode.Escape },
			{ "backspace", KeyCode.Backspace },
		};

		static readonly FieldInfo futureValue = typeof(Threes).GetField("futureValue", BindingFlags.Instance | BindingFlags.NonPublic);

		/// <summary>
		/// Set by "quit": the game has been told and the console should end.
		/// </summary>
		public static bool quit;

		public static string Run(string command) {
			string message = Do(command.Trim());
			if (quit) {
				return message ?? "bye";
			}
			EngineHost.Seconds(kPause);
			string screen = ScreenText();
			return message == null ? screen : message + "\n" + screen;
		}

		/// <summary>
		/// Does the command; returns a message when it could not be done.
		/// </summary>
		static string Do(string command) {
			string[] words = command.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) {
				return null;
			}
			string verb = words[0].ToLowerInvariant();
			KeyCode key;
			if (keys.TryGetValue(verb, out key)) {
				EngineHost.PressKey(key);
				return null;
			}
			switch (verb) {
			case "swipe":
				Vector2 dir;
				if (words.Length < 2 || !Direction(words[1], out dir)) {
					return "usage: swipe left|right|up|down";
				}
				Swipe(dir);
				return null;
			case "tap":
				float x, y;
				if (words.Length < 3 || !Number(words[1], out x) || !Number(words[2], out y)) {
					return "usage: tap X Y (screen pixels, origin top-left)";
				}
				EngineHost.Click(new Vector2(x, y));
				Tap(new Vector2(x, Screen.height - y));
				return null;
			case "press":
				if (words.Length < 2) {
					return "usage: press NAME";
				}
				return Press(command.Substring(command.IndexOf(words[0], StringComparison.Ordinal) + words[0].Length).Trim());
			case "type":
				int start = command.IndexOf(words[0], StringComparison.Ordinal) + words[0].Length + 1;
				EngineHost.TypeText(start < command.Length ? command.Substring(start) : string.Empty);
				return null;
			case "wait":
				float seconds;
				if (words.Length < 2 || !Number(words[1], out seconds) || seconds < 0f) {
					return "usage: wait SECONDS";
				}
				EngineHost.Seconds(seconds);
				return null;
			case "leave":
				EngineHost.Pause(true);
				return null;
			case "return":
				EngineHost.Pause(false);
				return null;
			case "quit":
				EngineHost.Quit();
				quit = true;
				return null;
			}
			return "unknown command: " + command + " (left right up down, swipe DIR, tap X Y, press NAME, type TEXT, enter, backspace, back, leave, return, wait SECONDS, quit)";
		}

		static bool Number(string text, out float value) {
			return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
		}

		static bool Direction(string name, out Vector2 dir) {
			switch (name.ToLowerInvariant()) {
			case "left":
				dir = new Vector2(-1f, 0f);
				return true;
			case "right":
				dir = new Vector2(1f, 0f);
				return true;
			case "up":
				dir = new Vector2(0f, 1f);
				return true;
			case "down":
				dir = new Vector2(0f, -1f);
				return true;
			}
			dir = Vector2.zero;
			return false;
		}

		/// <summary>
		/// A finger dragged from the middle of the screen across a third of it: down, four moves and
		/// up, a frame after each.
		/// </summary>
		public static void Swipe(Vector2 dir) {
			Vector2 from = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
			Vector2 span = new Vector2(dir.x * Screen.width, dir.y * Screen.height) / 3f;
			EngineHost.TouchDown(from);
			EngineHost.Frame();
			for (int i = 1; i <= 4; i++) {
				EngineHost.TouchMove(from + span * (i / 4f));
				EngineHost.Frame();
			}
			EngineHost.TouchUp(from + span);
			EngineHost.Frame();
		}

		/// <summary>
		/// A touch down and up at a screen point (Unity's pixels, origin bottom-left).
		/// </summary>
		public static void Tap(Vector2 screen) {
			EngineHost.TouchDown(screen);
			EngineHost.Frame();
			EngineHost.TouchUp(screen);
			EngineHost.Frame();
		}

		/// <summary>
		/// Taps the middle of the touch area of the active button of that name.
		/// </summary>
		static string Press(string name) {
			SimpleButton button = FindButton(name);
			if (button == null || Camera.main == null) {
				return "no active button named " + name;
			}
			Tap(ButtonPoint(button));
			return null;
		}

		/// <summary>
		/// The screen point (Unity's pixels) of the middle of a button's touch area.
		/// </summary>
		public static Vector2 ButtonPoint(SimpleButton button) {
			Rect rect = button.touchRect;
			Vector3 world = button.transform.position + (Vector3)(rect.center - new Vector2(rect.width, rect.height) * 0.5f);
			return Camera.main.WorldToScreenPoint(world);
		}

		static SimpleButton FindButton(string name) {
			foreach (SimpleButton button in ActiveButtons()) {
				if (string.Equals(button.name, name, StringComparison.OrdinalIgnoreCase)) {
					return button;
				}
			}
			return null;
		}

		static List<SimpleButton> ActiveButtons() {
			List<SimpleButton> found = new List<SimpleButton>();
			foreach (GameObject go in EngineHost.SceneObjects()) {
				if (!go.activeInHierarchy) {
					continue;
				}
				SimpleButton button = go.GetComponent<SimpleButton>();
				if (button != null && button.enabled && OnScreen(go.transform.position)) {
					found.Add(button);
				}
			}
			return found;
		}

		static bool OnScreen(Vector3 world) {
			Camera camera = Camera.main;
			if (camera == null) {
				return true;
			}
			Vector3 v = camera.WorldToViewportPoint(world);
			return v.x >= -0.01f && v.x <= 1.01f && v.y >= -0.01f && v.y <= 1.01f;
		}

		/// <summary>
		/// The board as a grid of values, top row first, "." for an empty slot; null while no board
		/// is shown.
		/// </summary>
		public static int[] Board() {
			Threes threes = UnityEngine.Object.FindObjectOfType<Threes>();
			if (threes == null || Threes.state == GameState.MENU || Threes.gridLength != Threes.kMaxGridLength) {
				return null;
			}
			return threes.GetBoard();
		}

		/// <summary>
		/// The value of the next card (the forecast), 0 when no game is shown.
		/// </summary>
		public static int Forecast() {
			Threes threes = UnityEngine.Object.FindObjectOfType<Threes>();
			return threes == null ? 0 : (int)futureValue.GetValue(threes);
		}

		public static string ScreenText() {
			StringBuilder text = new StringBuilder();
			text.Append("--- ").Append(Time.time.ToString("0.00", CultureInfo.InvariantCulture)).Append(" s ---\n");

			int[] board = Board();
			if (board != null) {
				text.Append("board (").Append(Threes.state).Append(")");
				if (Threes.state == GameState.PLAYING) {
					int next = Forecast();
					text.Append("   next: ").Append(next);
					if (next > 3) {
						text.Append(" (bonus card)");
					}
				}
				text.Append('\n');
				for (int y = Threes.kMaxGridSize - 1; y >= 0; y--) {
					for (int x = 0; x < Threes.kMaxGridSize; x++) {
						int value = board[Threes.OneDeeMax(x, y)];
						text.Append((value == 0 ? "." : value.ToString()).PadLeft(6));
					}
					text.Append('\n');
				}
			}

			foreach (string line in TextLines()) {
				text.Append("text: ").Append(line).Append('\n');
			}

			List<string> menus = new List<string>();
			foreach (GameObject go in EngineHost.SceneObjects()) {
				Menu menu = go.GetComponent<Menu>();
				if (menu != null && go.activeInHierarchy && menu.enabled) {
					menus.Add(go.name);
				}
			}
			if (menus.Count > 0) {
				text.Append("menus: ").Append(string.Join(", ", menus)).Append('\n');
			}

			List<string> buttons = new List<string>();
			foreach (SimpleButton button in ActiveButtons()) {
				buttons.Add(button.name);
			}
			if (buttons.Count > 0) {
				text.Append("buttons: ").Append(string.Join(", ", buttons)).Append('\n');
			}

			if (GUI.drawnLabels.Count > 0) {
				text.Append("gui labels: ").Append(string.Join(" | ", GUI.drawnLabels)).Append('\n');
			}
			if (GUI.drawnButtons.Count > 0) {
				text.Append("gui buttons: ").Append(string.Join(" | ", GUI.drawnButtons)).Append('\n');
			}
			return text.ToString().TrimEnd('\n');
		}

		/// <summary>
		/// The texts of the visible LetterSpacers (active, not faded out, on screen), top to bottom;
		/// those at about the same height share a line, left to right.
		/// </summary>
		public static List<string> TextLines() {
			List<KeyValuePair<Vector3, string>> found = new List<KeyValuePair<Vector3, string>>();
			foreach (GameObject go in EngineHost.SceneObjects()) {
				if (!go.activeInHierarchy) {
					continue;
				}
				LetterSpacer label = go.GetComponent<LetterSpacer>();
				// A TextMesh of its own (not one of a LetterSpacer's letters), e.g. a leaderboard row.
				TextMesh mesh = go.GetComponent<TextMesh>();
				if (label == null && mesh != null && (go.transform.parent == null || go.transform.parent.GetComponent<LetterSpacer>() == null)
					&& !string.IsNullOrEmpty(mesh.text) && mesh.color.a > 0.01f && OnScreen(go.transform.position)) {
					found.Add(new KeyValuePair<Vector3, string>(go.transform.position, mesh.text));
				}
				if (label == null || !label.enabled || string.IsNullOrEmpty(label.text) || label.text.Trim().Length == 0) {
					continue;
				}
				if (label.GetAlpha() <= 0.01f || !OnScreen(go.transform.position)) {
					continue;
				}
				found.Add(new KeyValuePair<Vector3, string>(go.transform.position, label.text.Replace("\n", " ")));
			}
			found.Sort(delegate(KeyValuePair<Vector3, string> a, KeyValuePair<Vector3, string> b) {
				if (Mathf.Abs(a.Key.y - b.Key.y) >= 20f) {
					return b.Key.y.CompareTo(a.Key.y);
				}
				return a.Key.x.CompareTo(b.Key.x);
			});
			List<string> lines = new List<string>();
			float lineY = float.NaN;
			StringBuilder line = null;
			foreach (KeyValuePair<Vector3, string> item in found) {
				if (line != null && Mathf.Abs(item.Key.y - lineY) < 20f) {
					line.Append("  ").Append(item.Value);
					continue;
				}
				if (line != null) {
					lines.Add(line.ToString());
				}
				line = new StringBuilder(item.Value);
				lineY = item.Key.y;
			}
			if (line != null) {
				lines.Add(line.ToString());
			}
			return lines;
		}
	}
}
