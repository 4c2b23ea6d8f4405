using UnityEngine;

namespace Host {
	/// <summary>
	/// Scene x2Menus, loaded by Loader when a menu in it is first asked for: the master menu after a
	/// scored game with its pages (game over with the leaderboard, records, stats), the challenge
	/// list of the in-game bar, and the friends page. Each menu hides itself as it wakes.
	/// </summary>
	public static class MenusScene {
		public const string kName = "x2Menus";

		public static void Build() {
			MoreMasterMenu master = BuildMasterMenu();
			BuildChallengeMenu();
			BuildFriendMenu(master);
		}

		/// <summary>
		/// The three pages side by side under Pages; MoreMasterMenu places them a screen width apart.
		/// </summary>
		static MoreMasterMenu BuildMasterMenu() {
			MoreMasterMenu master = Host.Build.Make<MoreMasterMenu>("MoreMasterMenu", null, new Vector3(0f, 0f, -20f));
			master.buttons = new SimpleButton[0];
			master.pages = Host.Build.Go("Pages", master.transform).transform;
			master.pageMenus = new Menu[] {
				BuildGameOverMenu(master.pages),
				BuildRecordsMenu(master.pages, master),
				BuildStatsMenu(master.pages)
			};
			master.challengePage = 1;
			return master;
		}

		/// <summary>
		/// The leaderboard rows (a hidden template row the plaques clone) and Retry, GC and Menu.
		/// </summary>
		static GameOverMenu BuildGameOverMenu(Transform pages) {
			GameOverMenu menu = Host.Build.Make<GameOverMenu>("GameOverMenu", pages);
			Transform trans = menu.transform;
			menu.buttons = new SimpleButton[0];
			menu.mainMenu = MainMenu.instance;
			menu.midMenu = Threes.I.ui.midMenu;

			PlaqueSupply plaques = menu.gameObject.AddComponent<PlaqueSupply>();
			plaques.firstLine = new Vector3(0f, 425f, 0f);
			plaques.spacing = 70f;
			plaques.lineColor = new Color(0.45f, 0.45f, 0.5f);
			plaques.currentColor = new Color(1f, 0.4f, 0.5f);
			menu.plaques = plaques;

			ScoreLine line = Host.Build.Make<ScoreLine>("ScoreLine", trans, Vector3.zero, false);
			line.number = Line("Number", line.transform, -270f);
			line.player = Line("Player", line.transform, -210f);
			line.score = Line("Score", line.transform, 110f);
			Tile tile = (Tile)Object.Instantiate(Prefabs.Tile);
			tile.name = "Card";
			tile.transform.parent = line.transform;
			tile.transform.localPosition = new Vector3(260f, 0f, 0f);
			tile.transform.localScale = Vector3.one * 0.4f;
			line.tile = tile;
			plaques.lineTemplate = line;

			Host.Build.Button("Retry", trans, new Vector3(-200f, -470f, -10f), 180f, 90f, "Retry", true);
			Host.Build.Button("GC", trans, new Vector3(0f, -470f, -10f), 180f, 90f, "Leaders", true);
			Host.Build.Button("Menu", trans, new Vector3(200f, -470f, -10f), 180f, 90f, "Menu", true);
			return menu;
		}

		static TextMesh Line(string name, Transform parent, float x) {
			TextMesh text = Host.Build.Make<TextMesh>(name, parent, x, 0f);
			text.font = Host.Build.font;
			text.characterSize = 4f;
			text.anchor = TextAnchor.MiddleLeft;
			return text;
		}

		/// <summary>
		/// The records list: one row (title and value) that MoreChallengesMenu clones, under a scroll
		/// that starts near the top, and the achievements button below the rows.
		/// </summary>
		static MoreChallengesMenu BuildRecordsMenu(Transform pages, MoreMasterMenu master) {
			MoreChallengesMenu menu = Host.Build.Make<MoreChallengesMenu>("MoreChallengesMenu", pages);
			menu.masterMenu = master;
			Transform list = Host.Build.Go("List", menu.transform, 0f, 450f).transform;
			menu.scroll = Host.Build.Go("Scroll", list).transform;

			SimpleChallenge row = Host.Build.Make<SimpleChallenge>("Challenge", menu.scroll);
			row.titleText = Host.Build.Text("Title", row.transform, new Vector3(-270f, 0f, 0f), string.Empty, 4f, 48);
			row.titleLocalizedText = row.titleText.gameObject.AddComponent<LocalizedText>();
			row.progressText = Host.Build.Text("Progress", row.transform, new Vector3(170f, 0f, 0f), string.Empty, 4f, 16);
			row.challengeText = Host.Build.Text("ChallengeText", row.transform, new Vector3(-270f, -50f, 0f), string.Empty, 3f, 48);
			row.button = Host.Build.Button("Challenge", row.transform, new Vector3(230f, -50f, -10f), 140f, 70f, null, true);
			menu.challengeTemplate = row;

			Transform achievements = Host.Build.Go("AchievementsRow", menu.scroll).transform;
			menu.achievementsButton = Host.Build.Button("Achievements", achievements, new Vector3(0f, -200f, -10f), 320f, 90f, "Achievements", true);
			return menu;
		}

		/// <summary>
		/// The score graph along the top (axis labels on its left, the dot the graph clones) and the
		/// rank bars below it, one row a rank: card value, bar, count at the bar's end.
		/// </summary>
		static StatsMenu BuildStatsMenu(Transform pages) {
			StatsMenu menu = Host.Build.Make<StatsMenu>("StatsMenu", pages);
			Transform trans = menu.transform;

			ScoreGraph graph = Host.Build.Make<ScoreGraph>("ScoreGraph", trans, -200f, 280f);
			graph.width = 400;
			graph.height = 240;
			graph.axisContainer = Host.Build.Go("Axis", graph.transform).transform;
			graph.dotContainer = Host.Build.Go("Dots", graph.transform).transform;
			graph.dot = Host.Build.Sprite("Dot", graph.dotContainer, Vector3.zero, "threes_buttonSmallUp").transform;
			graph.axisLabels = new LetterSpacer[4];
			for (int i = 0; i < graph.axisLabels.Length; i++) {
				graph.axisLabels[i] = Host.Build.Text("Axis" + i, graph.transform, new Vector3(-70f, graph.height * i / 3f, 0f), string.Empty, 3f, 8);
			}
			menu.scoreGraph = graph;

			RankGraph ranks = Host.Build.Make<RankGraph>("RankGraph", trans, -150f, 250f);
			RankBar bar = Host.Build.Make<RankBar>("RankBar", ranks.transform);
			bar.rankTitle = Host.Build.Text("Rank", bar.transform, new Vector3(-60f, 0f, 0f), string.Empty, 4f, 8);
			bar.tri = Host.Build.Sprite("Tri", bar.transform, new Vector3(-50f, 0f, 0f), "end_finalCard");
			// RankGraph's Awake hides it before its own Awake; its mesh is built now, as the editor
			// saves it in the scene.
			bar.tri.AwakePlus(true);
			bar.scaleBar = Host.Build.Go("Bar", bar.transform).transform;
			TwoDeeSprite back = Host.Build.Sprite("Back", bar.scaleBar, new Vector3(16f, 0f, 1f), "threes_buttonSmallUp");
			bar.slideCap = Host.Build.Go("Cap", bar.transform).transform;
			TwoDeeSprite cap = Host.Build.Sprite("CapBack", bar.slideCap, new Vector3(0f, 0f, 1f), "threes_buttonSmallUp");
			bar.rankCount = Host.Build.Text("Count", bar.slideCap, new Vector3(10f, 0f, 0f), string.Empty, 4f, 12);
			bar.sprites = new TwoDeeSprite[] { back, cap };
			ranks.bar = bar;
			menu.rankGraph = ranks;
			return menu;
		}

		/// <summary>
		/// The in-game bar's challenge list: title and Back along the top, and one challenge row
		/// (title, current value, the personal-best heading and one challenger row) that
		/// ChallengeMenu and ChallengeItem clone.
		/// </summary>
		static ChallengeMenu BuildChallengeMenu() {
			ChallengeMenu menu = Host.Build.Make<ChallengeMenu>("ChallengeMenu", null, new Vector3(0f, 0f, -20f));
			Transform trans = menu.transform;
			menu.buttons = new SimpleButton[0];
			menu.titleLocalizedText = Host.Build.LocalizedText("Title", trans, new Vector3(-40f, 500f, 0f), string.Empty, 5f, 32);
			Host.Build.Button("Back", trans, new Vector3(-230f, 500f, -10f), 140f, 80f, "Back", true);
			Transform list = Host.Build.Go("List", trans, 0f, 300f).transform;
			menu.scroll = Host.Build.Go("Scroll", list).transform;

			ChallengeItem item = Host.Build.Make<ChallengeItem>("Challenge", menu.scroll);
			item.challengeSize = 150f;
			item.challengeSpacing = 50f;
			item.titleLocalizedText = Host.Build.LocalizedText("Title", item.transform, new Vector3(-270f, 100f, 0f), string.Empty, 4f, 48);
			item.progressText = Host.Build.Text("Progress", item.transform, new Vector3(170f, 100f, 0f), string.Empty, 4f, 16);
			item.challengerTitleLocalizedText = Host.Build.LocalizedText("ChallengerTitle", item.transform, new Vector3(-270f, 50f, 0f), string.Empty, 3f, 32);

			ChallengerItem challenger = Host.Build.Make<ChallengerItem>("Challenger", item.transform);
			challenger.portrait = Host.Build.Make<MeshRenderer>("Portrait", challenger.transform, -250f, 0f);
			challenger.portrait.material = new Material("Portrait");
			challenger.fieldNameLocalizedText = Host.Build.LocalizedText("Name", challenger.transform, new Vector3(-200f, 0f, 0f), string.Empty, 4f, 32);
			challenger.fieldProgress = Host.Build.Text("Progress", challenger.transform, new Vector3(170f, 0f, 0f), string.Empty, 4f, 16);
			challenger.checkmark = Host.Build.Sprite("Check", challenger.transform, new Vector3(270f, 0f, 0f), "threes_buttonSmallUp");
			item.challengerTemplate = challenger;
			menu.challengeTemplate = item;
			return menu;
		}

		/// <summary>
		/// The friends page: a title, Back, and one friend row (name, best score, challenge button,
		/// checkmark) that FriendMenu clones.
		/// </summary>
		static FriendMenu BuildFriendMenu(MoreMasterMenu master) {
			FriendMenu menu = Host.Build.Make<FriendMenu>("FriendMenu", null, new Vector3(0f, 0f, -20f));
			Transform trans = menu.transform;
			menu.buttons = new SimpleButton[0];
			menu.masterMenu = master;
			Host.Build.Text("Title", trans, new Vector3(-40f, 500f, 0f), "Friends", 5f, 16);
			menu.backButton = Host.Build.Button("Back", trans, new Vector3(-230f, 500f, -10f), 140f, 80f, "Back", true);
			menu.scroll = Host.Build.Go("Scroll", trans).transform;

			FriendItem friend = Host.Build.Make<FriendItem>("Friend", menu.scroll);
			friend.fieldLocalizedName = Host.Build.LocalizedText("Name", friend.transform, new Vector3(-270f, 0f, 0f), string.Empty, 4f, 32);
			friend.fieldProgress = Host.Build.Text("Progress", friend.transform, new Vector3(100f, 0f, 0f), string.Empty, 4f, 16);
			friend.challengeButton = Host.Build.Button("Challenge", friend.transform, new Vector3(240f, 0f, -10f), 140f, 70f, null, true);
			friend.checkmark = Host.Build.Sprite("Check", friend.transform, new Vector3(240f, 0f, -11f), "threes_buttonSmallUp");
			menu.friendTemplate = friend;
			return menu;
		}
	}
}
