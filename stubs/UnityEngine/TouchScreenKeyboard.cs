// Stand-in for the Unity engine (UnityEngine.TouchScreenKeyboard): no on-screen keyboard here.
namespace UnityEngine {
	public class TouchScreenKeyboard {
		public static bool isSupported { get { return false; } }

		public string text;
		public bool active = true;
		public bool done { get; }

		TouchScreenKeyboard(string text) {
			this.text = text ?? "";
		}

		/// <summary>
		/// In this stub the returned keyboard shows nothing, and done never becomes true; Unity
		/// opens the device's keyboard where one is supported.
		/// </summary>
		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType = TouchScreenKeyboardType.Default, bool autocorrection = true, bool multiline = false, bool secure = false, bool alert = false) {
			return new TouchScreenKeyboard(text);
		}
	}
}
