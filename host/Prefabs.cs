using UnityEngine;

namespace Host {
	/// <summary>
	/// The prefab assets the scenes and Resources hand out. Each is made on first use and made again
	/// after EngineHost.Reset (which destroys every asset).
	/// </summary>
	public static class Prefabs {
		// Slots 0 back, 1 number, 2 and 3 pupils, 4 one item, then the two hugs and the thickness
		// (AnimTile.InitTextures takes the last five from the end).
		public const int kTileSprites = 10;

		static GameObject slot;
		static AnimTile tile;
		static FinalStamp stamp;
		static TileShadow shadow;
		static NameMenu nameMenu;

		/// <summary>
		/// The empty place of a board slot.
		/// </summary>
		public static Transform Slot {
			get {
				if (slot == null) {
					slot = Build.Asset("Slot");
					Build.Sprite(slot.AddComponent<TwoDeeSprite>(), "threes_buttonSmallUp");
				}
				return slot.transform;
			}
		}

		/// <summary>
		/// The card: root on its slot, a container that animations move, the pivot that flips with
		/// the face and the part sprites under it, and the shadow.
		/// </summary>
		public static AnimTile Tile {
			get {
				if (tile == null) {
					GameObject root = Build.Asset("Tile");
					tile = root.AddComponent<AnimTile>();
					Transform container = Build.Go("Container", root.transform).transform;
					TwoDeeSprite pivot = Build.Sprite("Pivot", container, new Vector3(0f, 0f, 0f), "threes_ranks123");
					TwoDeeSprite face = Build.Sprite("Face", pivot.transform, new Vector3(0f, 10f, -3f), "ani_rank1_idle0001");
					TwoDeeAnimation faceAnim = face.gameObject.AddComponent<TwoDeeAnimation>();
					faceAnim.playOnAwake = false;
					faceAnim.framesPerSecond = 30f;
					string[] parts = { "Back", "Number", "PupilL", "PupilR", "Item", "HugArmB", "HugHandB", "HugArmF", "HugHandF", "Thickness" };
					TwoDeeSprite[] sprites = new TwoDeeSprite[kTileSprites];
					for (int i = 0; i < kTileSprites; i++) {
						sprites[i] = Build.Sprite(parts[i], pivot.transform, new Vector3(0f, 0f, -1f - 0.2f * i), "threes_ranks123");
					}
					TwoDeeSprite[] children = new TwoDeeSprite[kTileSprites + 1];
					sprites.CopyTo(children, 0);
					children[kTileSprites] = face;
					pivot.children = children;
					TwoDeeSprite shadowSprite = Build.Sprite("Shadow", container, new Vector3(0f, -6f, 2f), "threes_cardThickness");
					tile.containerTrans = container;
					tile.face = face;
					tile.faceAnim = faceAnim;
					tile.shadow = shadowSprite.gameObject.AddComponent<TileShadow>();
					tile.numSprites = kTileSprites;
					tile.sprites = sprites;
					tile.pivot = pivot;
				}
				return tile;
			}
		}

		/// <summary>
		/// The points stamped over a counted card.
		/// </summary>
		public static FinalStamp Stamp {
			get {
				if (stamp == null) {
					GameObject root = Build.Asset("Stamp");
					stamp = root.AddComponent<FinalStamp>();
					stamp.label = Build.Text("Points", root.transform, Vector3.zero, "0", 5f, 8);
				}
				return stamp;
			}
		}

		/// <summary>
		/// The shadow under the new-card menu's card.
		/// </summary>
		public static TileShadow Shadow {
			get {
				if (shadow == null) {
					GameObject root = Build.Asset("Shadow");
					Build.Sprite(root.AddComponent<TwoDeeSprite>(), "threes_cardThickness");
					shadow = root.AddComponent<TileShadow>();
				}
				return shadow;
			}
		}

		/// <summary>
		/// Resources "Menus/NameMenu": the name plaque that opens after a game is counted. A black
		/// fade, the plaque with the name field and its cursor, and the spot the plaque leaves to.
		/// </summary>
		public static NameMenu NameMenu {
			get {
				if (nameMenu == null) {
					GameObject root = Build.Asset("NameMenu");
					nameMenu = root.AddComponent<NameMenu>();
					nameMenu.blackness = Build.Panel("Blackness", root.transform, new Vector3(0f, 0f, -300f), new Color(0f, 0f, 0f, 0f), 1400f, 2400f);
					Transform plaque = Build.Go("Plaque", root.transform, 0f, 0f, -360f).transform;
					Build.Sprite("Back", plaque, new Vector3(0f, 0f, 1f), "threes_buttonUp");
					nameMenu.field = Build.Text("Field", plaque, new Vector3(-150f, 0f, 0f), string.Empty, 5f, 24);
					nameMenu.field.offset = -1f;
					nameMenu.fieldLocalized = nameMenu.field.gameObject.AddComponent<LocalizedText>();
					nameMenu.cursor = Build.Text("Cursor", plaque, new Vector3(-150f, 0f, 0f), "_", 5f, 1);
					nameMenu.plaque = plaque;
					nameMenu.plaqueExit = Build.Go("PlaqueExit", root.transform, 0f, -1400f, -360f).transform;
				}
				return nameMenu;
			}
		}
	}
}
