using UnityEngine;

namespace Host {
	/// <summary>
	/// Scene x1Game: Threes with its board, texts, forecast and prefabs; the emotions, the main
	/// menu, the in-game bar, the new-card menu, the tutorial with its skip menu, and the loader.
	/// World units are screen pixels (the camera's orthographic size is half the screen height) and
	/// the board is centred on the origin.
	/// </summary>
	public static class GameScene {
		public const string kName = "x1Game";

		public static readonly string[] cardNames = {
			string.Empty, "Three", "Six", "Twelve", "Twenty-Four", "Forty-Eight", "Ninety-Six", "One-Nine-Two",
			"Three-Eight-Four", "Seven-Six-Eight", "Fifteen-Thirty-Six", "Thirty-Seventy-Two", "Sixty-One-Forty-Four"
		};

		public static readonly string[] hints = { "Hints_Swipe", "Hints_OneTwo", "Hints_Match", "Hints_Next", "Hints_Big" };

		public static void Build() {
			// EmotionCore updates before Threes, which clears the cards turned over last frame once
			// it has read them. Threes wakes next: the menus below reach its ui and its animation
			// data in their Awake.
			Host.Build.Make<EmotionCore>("EmotionCore", null).voiceVolume = 1f;
			Threes threes = BuildThrees();
			threes.ui.mainMenu = BuildMainMenu();
			threes.ui.midMenu = BuildMidgameMenu();
			threes.ui.newCardMenu = BuildNewCardMenu();
			Tutorial tutorial = Host.Build.Make<Tutorial>("Tutorial", null);
			tutorial.skipMenu = BuildSkipMenu();
			Host.Build.Make<Loader>("Loader", null);
			CardMenus.Build();
			PiecesScene.Build(threes);
		}

		static Threes BuildThrees() {
			GameObject root = Host.Build.Go("Threes");
			Threes threes = root.AddComponent<Threes>();
			Transform trans = root.transform;

			threes.tweaks = new Threes.Tweaks();
			threes.modes = new Threes.Mode[] { Mode("Original", false, true), Mode("Normal", true, false) };
			threes.prefabs = new Threes.Prefabs();
			threes.prefabs.slotPrefab = Prefabs.Slot;
			threes.prefabs.tilePrefab = Prefabs.Tile;
			threes.stampPrefab = Prefabs.Stamp;
			threes.stamps = new FinalStamp[0];
			threes.names = cardNames;
			threes.hints = hints;
			threes.numberFont = Host.Build.font;
			threes.borders = new Threes.Borders();
			threes.borders.walls = new Transform[0];
			threes.sound = Sounds();
			threes.colors = Colors();
			threes.animations = Animations();

			Threes.UI ui = new Threes.UI();
			threes.ui = ui;
			ui.board = Host.Build.Go("Board", trans).transform;
			ui.outline = Host.Build.Panel("Outline", ui.board, new Vector3(0f, 0f, 60f), new Color(0.8f, 0.9f, 0.9f), 360f, 500f).gameObject;
			ui.outlineShort = Host.Build.Panel("OutlineShort", ui.board, new Vector3(0f, 60f, 60f), new Color(0.8f, 0.9f, 0.9f), 360f, 380f, false).gameObject;
			ui.confetti = Host.Build.Make<ParticleSystem>("Confetti", trans, 0f, 300f, -50f);
			ui.confetti.duration = 2f;
			ui.confetti.startLifetime = 2f;

			ui.info = Host.Build.Text("Score", trans, 0f, 400f, string.Empty, 6f, 16);
			ui.done = Host.Build.Text("Done", trans, 0f, 460f, string.Empty, 6f, 32);
			ui.doneLocalizedText = ui.done.gameObject.AddComponent<LocalizedText>();
			ui.swipeText = Host.Build.Text("Hint", trans, 0f, -320f, string.Empty, 4f, 64);
			ui.swipeLocalizedText = ui.swipeText.gameObject.AddComponent<LocalizedText>();
			ui.swipeTrans = ui.swipeText.transform;

			// The forecast: up to three cards above the board, each a card with a number on it.
			Transform future = Host.Build.Go("Future", trans, 0f, 340f).transform;
			ui.futureCards = new GameObject[3];
			ui.futureSprite = new TwoDeeSprite[3];
			ui.futureNumber = new TwoDeeSprite[3];
			for (int i = 0; i < 3; i++) {
				TwoDeeSprite card = Host.Build.Sprite("Next" + i, future, new Vector3(0f, -50f, 1f), "threes_pre_1");
				ui.futureCards[i] = card.gameObject;
				ui.futureSprite[i] = card;
				ui.futureNumber[i] = Host.Build.Sprite("Number", card.transform, new Vector3(0f, 0f, -1f), "threes_num6");
			}

			threes.swipeTarget = Host.Build.Go("SwipeTarget", trans, 0f, 60f, -360f).transform;
			threes.ending = EndingPieces.Build(trans);
			return threes;
		}

		/// <summary>
		/// A mode with the class defaults of Settings, but the merge and powerup rules given.
		/// </summary>
		static Threes.Mode Mode(string name, bool onlyMergeSame, bool spawnPowerups) {
			Threes.Mode mode = new Threes.Mode();
			mode.name = name;
			mode.settings = new Threes.Settings();
			mode.settings.onlyMergeSame = onlyMergeSame;
			mode.settings.spawnPowerups = spawnPowerups;
			return mode;
		}

		static Threes.Sound Sounds() {
			Threes.Sound sound = new Threes.Sound();
			sound.whiff = Host.Build.Silent("whiff", 0.3f);
			sound.spawn = Host.Build.Silent("spawn", 0.3f);
			sound.click = Host.Build.Silent("click", 0.1f);
			sound.deepClick = Host.Build.Silent("deepClick", 0.1f);
			sound.finalCount = Host.Build.Silent("finalCount", 9, 0.3f);
			sound.fanfare = Host.Build.Silent("fanfare", 1.5f);
			sound.whoosh = Host.Build.Silent("whoosh", 0.5f);
			sound.bip = Host.Build.Silent("bip", 0.1f);
			return sound;
		}

		static Threes.Colors Colors() {
			Threes.Colors colors = new Threes.Colors();
			colors.oneColor = new Color(0.4f, 0.8f, 1f);
			colors.twoColor = new Color(1f, 0.4f, 0.5f);
			colors.blue = new Color(0.4f, 0.8f, 1f);
			colors.gold = new Color(1f, 0.8f, 0.2f);
			colors.menuColor = new Color(0.9f, 0.95f, 0.95f);
			colors.borderColor = new Color(0.7f, 0.85f, 0.85f);
			colors.textColor = new Color(0.45f, 0.45f, 0.5f);
			colors.nightHighCardColor = new Color(1f, 0.8f, 0.2f);
			colors.redHighCardColor = new Color(1f, 0.9f, 0.9f);
			return colors;
		}

		/// <summary>
		/// Frame counts of each face animation, indexed by rank (slot 0 unused); they match the
		/// ani_rank&lt;r&gt;_&lt;animation&gt;0001.. runs of the atlas.
		/// </summary>
		static Threes.Animations[] Animations() {
			Threes.Animations[] animations = new Threes.Animations[Threes.kMaxSupportedTiles + 1];
			for (int rank = 0; rank <= Threes.kMaxSupportedTiles; rank++) {
				Threes.Animations a = new Threes.Animations();
				a.dead = 3;
				a.idle = 6;
				a.nextH = 4;
				a.nextV = 4;
				a.noise = 5;
				a.smile = 6;
				a.allData = new int[0];
				animations[rank] = a;
			}
			return animations;
		}

		/// <summary>
		/// The title screen: the intro's title letters come to rest under it; "Play" starts or resumes.
		/// </summary>
		static MainMenu BuildMainMenu() {
			MainMenu menu = Host.Build.Make<MainMenu>("MainMenu", null);
			menu.buttons = new SimpleButton[0];
			Host.Build.Button("Play", menu.transform, new Vector3(0f, -200f, -10f), 320f, 110f, "Play");
			return menu;
		}

		/// <summary>
		/// The in-game bar along the top: pause and challenges.
		/// </summary>
		static MidgameMenu BuildMidgameMenu() {
			MidgameMenu menu = Host.Build.Make<MidgameMenu>("MidgameMenu", null, Vector3.zero, false);
			menu.buttons = new SimpleButton[0];
			menu.bar = Host.Build.Go("Bar", menu.transform, 0f, 500f, -10f).transform;
			Host.Build.Button("Pause", menu.bar, new Vector3(-220f, 0f, 0f), 140f, 90f, "Pause", true);
			Host.Build.Button("Challenges", menu.bar, new Vector3(200f, 0f, 0f), 180f, 90f, "Challenges", true);
			return menu;
		}

		/// <summary>
		/// The reveal of a newly reached card: a white veil, and a slider holding the card, its name,
		/// its bio and the swipe hint.
		/// </summary>
		static NewCardMenu BuildNewCardMenu() {
			NewCardMenu menu = Host.Build.Make<NewCardMenu>("NewCardMenu", null, new Vector3(0f, 0f, -400f));
			Transform trans = menu.transform;
			menu.buttons = new SimpleButton[0];
			menu.whiteness = Host.Build.Panel("Whiteness", trans, new Vector3(0f, 0f, 10f), new Color(1f, 1f, 1f, 0f), 1400f, 2400f);
			menu.slider = Host.Build.Go("Slider", trans).transform;
			menu.cardPosition = Host.Build.Go("CardPosition", menu.slider, 0f, 80f).transform;
			menu.nameLocalizedText = Host.Build.LocalizedText("Name", menu.slider, new Vector3(0f, -110f, 0f), string.Empty, 6f, 48);
			menu.nameText = menu.nameLocalizedText.GetComponent<LetterSpacer>();
			menu.explainLocalizedText = Host.Build.LocalizedText("Bio", menu.slider, new Vector3(0f, -190f, 0f), string.Empty, 4f, 96);
			menu.explainText = menu.explainLocalizedText.GetComponent<LetterSpacer>();
			menu.explainText.wrap = true;
			menu.explainText.maxWidth = 500f;
			menu.swipeText = Host.Build.Text("Swipe", menu.slider, 0f, -380f, "Swipe to continue", 4f, 32);
			menu.fx = Host.Build.Make<ParticleSystem>("Fx", trans, 0f, 80f, 5f);
			menu.fx.duration = 1f;
			menu.fx.startLifetime = 1f;
			menu.fxWarmUp = 3f;
			menu.fadeTime = 0.5f;
			menu.fadeOutTime = 0.5f;
			menu.slideTime = 0.5f;
			menu.descriptions = new string[0];
			menu.idleEmote = EmoteType.IDLE;
			return menu;
		}

		/// <summary>
		/// Shown over the tutorial's practice game: its one button starts a real game.
		/// </summary>
		static SkipMenu BuildSkipMenu() {
			SkipMenu menu = Host.Build.Make<SkipMenu>("SkipMenu", null, Vector3.zero, false);
			menu.buttons = new SimpleButton[0];
			Host.Build.Button("Skip", menu.transform, new Vector3(0f, -430f, -10f), 260f, 90f, "Skip", true);
			return menu;
		}
	}
}
