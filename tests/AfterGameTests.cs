using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Host;
using UnityEngine;
using Xunit;

/// <summary>
/// After a game, played through the host's scenes: the name plaque, the game-over page with the
/// leaderboard, the records and stats pages, the friends page, and the in-game challenge list.
/// </summary>
public class AfterGameTests : EngineTest {
	// Full and without a move; counted it is worth 1,479 with 96 the best card.
	static readonly int[] lostBoard = { 3, 6, 3, 6, 12, 24, 12, 24, 3, 6, 3, 6, 48, 96, 48, 2 };

	// A device that has played before: its own id in this test's prefs, the tutorial done.
	public AfterGameTests() {
		VoDevices.Initialize();
		VoRemember.String("Version", VoRemember.kCurrentVersion);
		VoRemember.Bool("CompletedTutorial", true);
	}

	// Resumes the saved lost board at the start, counts it, and leaves it with the next key.
	static void LoseAGame() {
		VoRemember.Bool("InProgress", true);
		VoRemember.Int("EndGameState", 1);
		for (int i = 0; i < lostBoard.Length; i++) {
			VoRemember.CryptoInt("Grid" + i, lostBoard[i]);
		}
		Boot.StartGame(false);
		Session.Run("wait 6");
		Session.Run("left");
		Session.Run("left");
		Session.Run("wait 3");
		Session.Run("left");
	}

	// Loses the game and signs it under the name the plaque offers.
	static MoreMasterMenu SignAGame() {
		LoseAGame();
		Session.Run("enter");
		Session.Run("wait 3");
		return MoreMasterMenu.Load();
	}

	static void AddScores(params int[] scores) {
		Scoreboard board = new Scoreboard(string.Empty);
		foreach (int score in scores) {
			board.AddScore(new Score { name = "P" + score, score = score, rank = 5, values = new int[16] });
		}
	}

	static List<string> ScoreRows() {
		return Session.TextLines().Where(line => Regex.IsMatch(line, @"^\d+  \S+  [\d,]+$")).ToList();
	}

	// Deletes the offered name, "Player", letter by letter.
	static void ClearTheName() {
		for (int i = 0; i < 6; i++) {
			Session.Run("backspace");
		}
	}

	static NameMenu Plaque() {
		return (NameMenu)Threes.I.ui.namePlaque;
	}

	[Fact]
	public void SignsTheScoreUnderTheTypedName() {
		LoseAGame();
		Assert.True(Plaque().activated);
		Assert.Equal("Player", Plaque().field.text);
		ClearTheName();
		Assert.Equal(string.Empty, Plaque().field.text);
		Session.Run("type Ann");
		Session.Run("enter");
		Session.Run("wait 3");

		Assert.False(Plaque().activated);
		Assert.True(MoreMasterMenu.Load().activated);
		Assert.Equal("Ann", NameMenu.GetName());
		Assert.Equal("Ann", VoRemember.String("NameRecent"));
		Assert.Equal(new[] { "1  Ann  1,479" }, ScoreRows());
	}

	[Fact]
	public void LeavingTheAppWithThePlaqueOpenSignsTheScoreOnceUnderTheTypedName() {
		LoseAGame();
		ClearTheName();
		Session.Run("type Ann");
		Session.Run("leave");
		Session.Run("return");
		Session.Run("wait 3");

		Assert.Equal("Ann", NameMenu.GetName());
		Assert.Equal(new[] { "1  Ann  1,479" }, ScoreRows());
		Assert.Equal(1, Stats.GetNumGames());
	}

	// The second enter comes after the plaque has arrived.
	[Fact]
	public void AQuickSecondEnterSignsTheScoreOnce() {
		LoseAGame();
		Session.Run("enter");
		Session.Run("enter");
		Session.Run("wait 3");

		Assert.Equal(new[] { "1  Player  1,479" }, ScoreRows());
		Assert.Equal(1, Stats.GetNumGames());
	}

	[Fact]
	public void WithAutosignAndANameTheScoreIsSavedWithoutThePlaque() {
		VoRemember.Bool("Autosign", true);
		VoRemember.String("Name" + VoDevices.localId, "Dev");
		AddScores(5000);
		LoseAGame();

		Assert.Null(Threes.I.ui.namePlaque);
		Assert.True(MoreMasterMenu.Load().activated);
		Assert.Equal(new[] { "1  P5000  5,000", "2  Dev  1,479" }, ScoreRows());
	}

	[Theory]
	[InlineData("Dev", "Recent", "Dev")]
	[InlineData("", "Recent", "Recent")]
	[InlineData("", "", "Player")]
	public void PlaqueOffersTheDeviceNameThenTheLastNameThenThePrefilledOne(string device, string recent, string shown) {
		VoRemember.String("Name" + VoDevices.localId, device);
		VoRemember.String("NameRecent", recent);
		LoseAGame();
		Assert.Equal(shown, Plaque().field.text);
	}

	[Fact]
	public void TypedNameDropsSemicolonsAndIsCutToMaxCharacters() {
		LoseAGame();
		ClearTheName();
		Session.Run("type a;b;cdefghijklmnopqrstuvwxyz");
		Assert.Equal("abcdefghijklmnop", Plaque().field.text);
		Session.Run("enter");
		Assert.Equal("abcdefghijklmnop", NameMenu.GetName());
	}

	// Sixteen scores kept already: the new one replaces the lowest it beats, or is not kept.
	[Theory]
	[InlineData(100, 2)]
	[InlineData(2000, -1)]
	public void GameOverPageListsTheBestTwelveAndRetryStartsAGame(int lowest, int place) {
		AddScores(Enumerable.Range(0, 16).Select(i => lowest + 100 * i).ToArray());
		VoRemember.String("Name" + VoDevices.localId, "Ann");
		SignAGame();

		Assert.Equal(16, Threes.GetLeaderboard().numLocalScores);
		List<string> rows = ScoreRows();
		Assert.Equal(12, rows.Count);
		int[] shown = rows.Select(row => int.Parse(row.Split(new[] { "  " }, StringSplitOptions.None)[2].Replace(",", ""))).ToArray();
		Assert.Equal(shown.OrderByDescending(s => s), shown);
		Assert.Equal(place, Threes.curScoreIndex);
		Assert.Equal(place >= 0, rows.Contains((place + 1) + "  Ann  1,479"));
		GameOverMenu gameOver = UnityEngine.Object.FindObjectOfType<GameOverMenu>();
		for (int i = 0; i < 12; i++) {
			Color color = gameOver.transform.Find("Score " + (i + 1)).GetComponent<ScoreLine>().player.color;
			Assert.Equal(i == place ? gameOver.plaques.currentColor : gameOver.plaques.lineColor, color);
		}

		Session.Run("press Retry");
		Assert.False(MoreMasterMenu.Load().activated);
		Assert.Equal(GameState.PLAYING, Threes.state);
		Assert.True(Threes.I.ui.midMenu.activated);
		Assert.Contains(Session.Board(), value => value > 0);
	}

	[Fact]
	public void RecordsPageListsTheRecordsScrollsAndMenuLeaves() {
		for (int rank = 1; rank <= 9; rank++) {
			VoRemember.CryptoInt("RecordMost" + rank, 9);
		}
		SignAGame();
		Session.Run("swipe left");
		Assert.True(MoreMasterMenu.Load().onChallengeMenu);
		List<string> lines = Session.TextLines();
		Assert.Contains("High Score  1,479", lines);
		Assert.Contains("Highest Card  96", lines);
		Assert.Contains("Most 3s on a Board  9", lines);
		Assert.DoesNotContain("Most 768s on a Board  9", lines);

		for (int i = 0; i < 4; i++) {
			Session.Run("swipe up");
		}
		Session.Run("wait 1");
		Assert.Contains("Most 768s on a Board  9", Session.TextLines());

		Session.Run("swipe right");
		Assert.False(MoreMasterMenu.Load().onChallengeMenu);
		Session.Run("press Menu");
		Assert.False(MoreMasterMenu.Load().activated);
		Assert.True(MainMenu.instance.activated);
	}

	// History: 24 twice, 768 and 6 once; the game just signed (96, 1,479) is the current one.
	[Fact]
	public void StatsPageShowsRankBarsAndTheScoreGraph() {
		VoRemember.String(Stats.INDEX_MASTER, "04120|04150|093000|0245|");
		SignAGame();
		Session.Run("swipe left");
		Session.Run("swipe left");

		List<string> lines = Session.TextLines();
		Assert.Equal(new[] { "6  1", "24  2", "96  1", "768  1" }, lines.Where(line => Regex.IsMatch(line, @"^\d+  \d+$")));
		StatsMenu stats = UnityEngine.Object.FindObjectOfType<StatsMenu>();
		foreach (RankBar bar in stats.rankGraph.GetComponentsInChildren<RankBar>()) {
			bool highlighted = bar.rankTitle.text == "96";
			Assert.Equal(PaletteColors.GetColor(highlighted ? ThreesColor.TILE_8 : ThreesColor.BLACK), bar.sprites[0].color);
			Assert.Equal(bar.rankTitle.text == "24" ? 12.5f : 7.5f, bar.scaleBar.localScale.x, 3);
		}

		// Five games from 45 to 3,000: the axis runs from 800 to 3,000 on a log scale.
		ScoreGraph graph = stats.scoreGraph;
		Assert.Equal(new[] { "800", "1.2k", "1.9k", "3.0k" }, graph.axisLabels.Select(label => label.text));
		Transform dots = graph.dotContainer;
		Assert.Equal(5, dots.childCount);
		Assert.Equal(new Vector3(200f, 240f, 0f), dots.GetChild(2).localPosition);
		Vector3 current = dots.GetChild(4).localPosition;
		Assert.Equal(380f, current.x, 3);
		Assert.Equal(240f * Mathf.Log(1479f / 800f) / Mathf.Log(3000f / 800f), current.y, 3);
		Assert.Equal(PaletteColors.GetColor(ThreesColor.TILE_8), dots.GetChild(4).GetComponent<TwoDeeSprite>().color);
		Assert.Equal(0f, dots.GetChild(0).GetComponent<TwoDeeSprite>().color.a);
	}

	[Theory]
	[InlineData(0.5f, 10, 1000, "100")]
	[InlineData(1f, 10, 1000, "1.0k")]
	[InlineData(1f, 10, 50000, "50k")]
	[InlineData(1f, 10, 2500000, "2.5M")]
	public void AxisLabelsRoundByTheirSize(float axisPercent, int min, int max, string label) {
		GameObject go = new GameObject("Graph");
		go.SetActive(false);
		Assert.Equal(label, go.AddComponent<ScoreGraph>().GetAxisNumber(axisPercent, min, max));
	}

	[Fact]
	public void FriendsPageListsFriendsWhileSignedInAndGoesBack() {
		MoreMasterMenu master = SignAGame();
		FriendMenu friends = FriendMenu.Load();
		try {
			friends.Activate(master);
			Session.Run("wait 1");
			Assert.Empty(friends.GetComponentsInChildren<FriendItem>());

			GameCenterData.loggedIn = true;
			GameCenterData.friendData["f1"] = new GameCenterData.PlayerInfo { name = "Bo" };
			GameCenterData.friendData["f2"] = new GameCenterData.PlayerInfo { name = "Cy" };
			GameCenterData.challengeData["Score"] = new List<GameCenterData.ChallengeEntry> { new GameCenterData.ChallengeEntry { playerId = "f2", progress = 1200 } };
			friends.Activate(master);
			Session.Run("wait 1");
			List<string> lines = Session.TextLines();
			Assert.Contains("Bo  0", lines);
			Assert.Contains("Cy  1,200", lines);
			Assert.Equal(2, friends.GetComponentsInChildren<FriendItem>().Length);

			Session.Run("press Back");
			Assert.False(friends.activated);
			Assert.True(master.activated);
			Assert.Contains("1  Player  1,479", Session.TextLines());
		}
		finally {
			GameCenterData.loggedIn = false;
			GameCenterData.friendData.Clear();
			GameCenterData.challengeData.Clear();
		}
	}

	[Fact]
	public void ChallengeListComparesTheGameWithTheRecordsAndBackResumesIt() {
		UnityEngine.Random.InitState(7);
		VoRemember.Int("RecordRank", 7);
		VoRemember.CryptoInt("RecordMost1", 9);
		AddScores(5000);
		GameCenterData.loggedIn = true;
		GameCenterData.friendData["f1"] = new GameCenterData.PlayerInfo { name = "Bo", profileImage = Path.Combine(EngineHost.resourcesRoot, "Atlases", "ThreesAtlasPre_png.bytes") };
		GameCenterData.challengeData["Score"] = new List<GameCenterData.ChallengeEntry> { new GameCenterData.ChallengeEntry { playerId = "f1", progress = 9000 } };
		try {
			Boot.StartGame(false);
			Session.Run("wait 6");
			Session.Run("press Play");
			Session.Run("left");
			Session.Run("up");
			Session.Run("right");
			Session.Run("down");
			int[] board = Session.Board();
			int score = board.Where(value => value >= 3).Sum(value => Threes.GetScore(value));
			Session.Run("press Challenges");

			Assert.True(ChallengeMenu.Load().activated);
			List<string> lines = Session.TextLines();
			Assert.Contains("Current Score  " + score, lines);
			int at = lines.IndexOf("Current Score  " + score);
			Assert.Equal(new[] { "Personal Best", "Bo  9,000", "You  5,000", "Best Card  " + board.Max() }, lines.Skip(at + 1).Take(4));
			Assert.Contains("You  192", lines);
			Assert.Contains("Most 3s  " + board.Count(value => value == 3), lines);
			Assert.Contains("You  9", lines);
			Texture portrait = Portrait("Bo");
			Assert.NotNull(portrait);

			Session.Run("press Back");
			Assert.False(ChallengeMenu.Load().activated);
			Assert.Equal(GameState.PLAYING, Threes.state);
			Assert.True(Threes.I.ui.midMenu.activated);
			Assert.Equal(board, Session.Board());

			// Opening the list again builds the rows anew; a row's last portrait is freed.
			Session.Run("press Challenges");
			Assert.True(portrait == null);
			Assert.NotNull(Portrait("Bo"));
		}
		finally {
			GameCenterData.loggedIn = false;
			GameCenterData.friendData.Clear();
			GameCenterData.challengeData.Clear();
		}
	}

	static Texture Portrait(string name) {
		ChallengerItem row = ChallengeMenu.Load().GetComponentsInChildren<ChallengerItem>().First(item => item.fieldNameLocalizedText.GetComponent<LetterSpacer>().text == name);
		return row.portrait.enabled ? row.portrait.material.mainTexture : null;
	}
}
