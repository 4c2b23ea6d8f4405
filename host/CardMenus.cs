using UnityEngine;

namespace Host {
	/// <summary>
	/// The menus of x1Game that the card characters open besides the new-card menu: the end menu
	/// after the 6144 ending and the palette notice. They are made after the Loader, with which
	/// each registers in its Awake, and start hidden.
	/// </summary>
	public static class CardMenus {
		public static void Build() {
			EndMenu();
			RedNotice();
		}

		/// <summary>
		/// Over the white of the ending: a line and the button that lets the ending finish.
		/// </summary>
		static EndGameMenu EndMenu() {
			EndGameMenu menu = Host.Build.Make<EndGameMenu>("EndGameMenu", null, new Vector3(0f, 0f, -600f));
			menu.buttons = new SimpleButton[0];
			Host.Build.Text("Beyond", menu.transform, 0f, -300f, "Beyond 6144", 6f, 16);
			Host.Build.Button("Continue", menu.transform, new Vector3(0f, -420f, 0f), 320f, 110f, "Continue");
			return menu;
		}

		/// <summary>
		/// The red palette notice: a white veil, and a slider with the notice, the line about
		/// switching palettes and the swipe hint.
		/// </summary>
		static RedMenu RedNotice() {
			RedMenu menu = Host.Build.Make<RedMenu>("RedMenu", null, new Vector3(0f, 0f, -450f));
			Transform trans = menu.transform;
			menu.buttons = new SimpleButton[0];
			menu.whiteness = Host.Build.Panel("Whiteness", trans, new Vector3(0f, 0f, 10f), new Color(1f, 1f, 1f, 0f), 1400f, 2400f);
			menu.slider = Host.Build.Go("Slider", trans).transform;
			Host.Build.Panel("Card", menu.slider, new Vector3(0f, 0f, 5f), new Color(1f, 0.4f, 0.5f), 500f, 600f);
			menu.mainText = Host.Build.Text("Main", menu.slider, 0f, 120f, "The red palette is yours", 5f, 32).gameObject;
			menu.toggleText = Host.Build.Text("Toggle", menu.slider, 0f, 0f, "Switch palettes in the menu", 4f, 32).gameObject;
			menu.swipeText = Host.Build.Text("Swipe", menu.slider, 0f, -380f, "Swipe to continue", 4f, 32);
			menu.slideTime = 0.5f;
			return menu;
		}
	}
}
