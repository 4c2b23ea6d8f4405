using UnityEngine;

namespace Host {
	/// <summary>
	/// The small pieces of scene x1Game: the creature that flies round the screen once the best
	/// rank reaches 12 (made active; its Awake hides it), the ad manager of the free edition, and
	/// the tall-screen offset of the in-game top bar, which keeps the bar under the top edge.
	/// </summary>
	public static class PiecesScene {
		// The bar sits 30 units under the top of a 960-unit-high view; taller views push it up.
		public const float kTopBarY = 450f;
		// Notched screens bring it back down under the notch.
		public const float kNotchOffset = -40f;

		public static void Build(Threes threes) {
			Triangulous triangulous = Host.Build.Make<Triangulous>("Triangulous", null);
			triangulous.trans = triangulous.transform;
			triangulous.sprite = triangulous.gameObject.AddComponent<TwoDeeSprite>();
			Host.Build.Sprite(triangulous.sprite, null);
			threes.triangulous = triangulous;

			Host.Build.Make<AdMan>("AdMan", null);

			Transform bar = threes.ui.midMenu.bar;
			bar.name = "MidGameTopBar";
			TallScreenOffset offset = bar.gameObject.AddComponent<TallScreenOffset>();
			offset.originalY = kTopBarY;
			offset.iphoneXOffset = kNotchOffset;
		}
	}
}
