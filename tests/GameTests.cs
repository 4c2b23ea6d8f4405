/*
 * Drives whole play sessions through the engine host and checks the board, forecast, menus and
 * saved values after each step. The helpers write a save in the current format, start the game
 * with a fixed random seed, and convert between board text and the flat grid the game uses. A test
 * can state a board as text, play moves through Session.Run or raw keys and touches, and compare
 * the result as text. Tests of resuming write data, restart the host, then Start again, so the
 * second run sees only what was stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

/// <summary>
/// The jobs of a player's session, run as the console runs them: the first scene's intro, then
/// commands and frames. Boards are written "top row / ... / bottom row", "." for an empty slot.
/// </summary>
public class GameTests : EngineTest {
	// A dead board (no direction changes it) and what counting it gives.
	internal const string kDeadBoard = "1 3 6 12 / 3 6 12 24 / 6 12 24 48 / 2 6 12 3";
	/// <summary>
	/// One term per card of 3 or more on kDeadBoard, with ones and twos adding nothing: a 3 counts
	/// 3 and each doubling of the card triples it (6 is 9, 12 is 27, 24 is 81, 48 is 243). By rows
	/// that gives 39 + 120 + 360 + 39 = 558, the score the lost-game theory expects.
	/// </summary>
	const int kDeadScore = 3 + 9 + 27 + 3 + 9 + 27 + 81 + 9 + 27 + 81 + 243 + 9 + 27 + 3;

	/// <summary>
	/// Saves a game the way Threes.SaveGameForReal does, by a player past the tutorial on this
	/// version: the board, the forecast (next), and the numbers to come after it, in order.
	/// </summary>
	internal static void SaveGame(string board, int next, int numMoves = 0, int endGameState = 0, bool bonusDue = false, params int[] numbers) {
		VoRemember.String("Version", VoRemember.kCurrentVersion);
		VoRemember.Bool("CompletedTutorial", true);
		// The game keys are written with onlyLocalSave set, and it is cleared at the end so later
		// writes by the test or the game run with it off; SavedGrid reads the grid back the same
		// way.
		VoRemember.onlyLocalSave = true;
		VoRemember.Bool("InProgress", true);
		VoRemember.Int("NumMoves", numMoves);
		// Grid0 onward follow OneDeeMax slot order, not the order in which cells appear in the
		// board text.
		int[] grid = Grid(board);
		for (int i = 0; i < grid.Length; i++) {
			VoRemember.CryptoInt("Grid" + i, grid[i]);
		}
		VoRemember.CryptoInt("NextValue", next);
		// The spawn bag holds four copies each of 1, 2 and 3 and starts with the given numbers,
		// front first: with numbers 3, 1 the forecast after the first move is 3. With no numbers
		// the bag starts 3, 2, 1.
		VoRemember.PseudoListInt("SpawnNumbers", Bag(4, new[] { 1, 2, 3 }, numbers.Length > 0 ? numbers : new[] { 3, 2, 1 }));
		// The special bag has one copy each of 1 and 0 and holds a single entry, 1 only when
		// bonusDue is set, so the flag decides just the next draw from it.
		VoRemember.PseudoListInt("SpawnSpecial", Bag(1, new[] { 1, 0 }, new[] { bonusDue ? 1 : 0 }));
		VoRemember.Int("EndGameState", endGameState);
		VoRemember.onlyLocalSave = false;
	}

	/// <summary>
	/// Sets items and bag directly instead of calling Add, so the next draws are exactly the bag's
	/// entries in the given order, and only a later refill uses items and copies.
	/// </summary>
	static PseudoList<int> Bag(int copies, int[] items, int[] bag) {
		PseudoList<int> list = new PseudoList<int>(copies);
		list.items = new List<int>(items);
		list.bag = new List<int>(bag);
		return list;
	}

	/// <summary>
	/// Starts the game as the console does and lets the intro end.
	/// </summary>
	internal static string Start(int seed = 1) {
		// Seeding first makes anything drawn from UnityEngine.Random repeat between runs; the
		// spawns of a saved game come from the saved bags instead, which is why the quit test can
		// resume with another seed.
		UnityEngine.Random.InitState(seed);
		Boot.StartGame(false);
		// Six seconds of frames covers the intro, so callers begin with the first scene ready for
		// moves or menu presses.
		return Session.Run("wait 6");
	}

	/// <summary>
	/// Text rows run top to bottom, so text row r lands at y = kMaxGridSize - 1 - r: in "1 3 . . /
	/// ..." the 1 goes to x 0 on the top row. Missing rows or cells stay 0, the same as ".", and
	/// any other non-number makes int.Parse throw.
	/// </summary>
	internal static int[] Grid(string board) {
		string[] rows = board.Split('/');
		int[] grid = new int[Threes.kMaxGridLength];
		for (int r = 0; r < rows.Length; r++) {
			string[] cells = rows[r].Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			for (int x = 0; x < cells.Length; x++) {
				grid[Threes.OneDeeMax(x, Threes.kMaxGridSize - 1 - r)] = cells[x] == "." ? 0 : int.Parse(cells[x]);
			}
		}
		return grid;
	}

	/// <summary>
	/// The inverse of Grid, with single spaces between cells and " / " between rows, so a board
	/// written that way comes back unchanged and can be compared as a string. A null grid, which
	/// Session.Board gives when no game is on, stays null.
	/// </summary>
	internal static string Text(int[] grid) {
		if (grid == null) {
			return null;
		}
		List<string> rows = new List<string>();
		for (int y = Threes.kMaxGridSize - 1; y >= 0; y--) {
			List<string> cells = new List<string>();
			for (int x = 0; x < Threes.kMaxGridSize; x++) {
				int value = grid[Threes.OneDeeMax(x, y)];
				cells.Add(value == 0 ? "." : value.ToString());
			}
			rows.Add(string.Join(" ", cells));
		}
		return string.Join(" / ", rows);
	}

	internal static string BoardText() {
		return Text(Session.Board());
	}

	/// <summary>
	/// A menu counts as shown only if an object of exactly that name is active in the hierarchy and
	/// carries a Menu component.
	/// </summary>
	internal static bool Shown(string menu) {
		foreach (GameObject go in EngineHost.SceneObjects()) {
			if (go.name == menu && go.activeInHierarchy && go.GetComponent<Menu>() != null) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Reads one saved slot with onlyLocalSave set, matching how SaveGame writes them, then clears
	/// the flag again.
	/// </summary>
	static int SavedGrid(int i) {
		VoRemember.onlyLocalSave = true;
		int value = VoRemember.CryptoInt("Grid" + i);
		VoRemember.onlyLocalSave = false;
		return value;
	}

	[Fact]
	public void StartMigratesSavedDataOf101AndSeedsTheCelebratedRank() {
		int[] grid = Grid("1 3 . . / 2 6 . . / 3 12 . . / 6 24 48 1");
		VoRemember.String("Version", "1.0.1");
		VoRemember.Bool("CompletedTutorial", true);
		VoRemember.Bool("InProgress", true);
		for (int i = 0; i < grid.Length; i++) {
			VoRemember.Int("Grid" + i, grid[i]);
		}
		VoRemember.Int("NextValue", 2);
		VoRemember.String("SpawnNumbers", "1,3,2,1");
		VoRemember.String("SpawnSpecial", "0,0,0,1");
		VoRemember.Int("RecordMost3", 4);
		VoRemember.Int("RecordRank", 6);
		Restart();

		Start();
		// Start converts the old save in place: the version is raised, RecordMost3 reads back
		// through CryptoInt, CelebrateRank takes the old RecordRank, and the game resumes mid-game
		// instead of at the main menu.
		Assert.Equal("1.0.2", VoRemember.String("Version"));
		Assert.Equal(4, VoRemember.CryptoInt("RecordMost3"));
		Assert.Equal(6, VoRemember.Int("CelebrateRank"));
		Assert.Equal(Text(grid), BoardText());
		Assert.Equal(GameState.PLAYING, Threes.state);
		Assert.Equal(2, Session.Forecast());
		Assert.True(Shown("MidgameMenu"));
		Assert.False(Shown("MainMenu"));

		// The old bag of numbers became the generator: its first number comes next.
		Session.Run("right");
		Assert.Equal(1, Session.Forecast());
	}

	[Fact]
	public void AGameMovesByArrowsAndSwipesAndIsCountedAtItsEnd() {
		// An up swipe moves the left column only, a left arrow the bottom row only; then the board
		// is dead.
		SaveGame(". 3 6 12 / 1 6 12 24 / 3 12 24 48 / 6 . 6 12", 2, numbers: new[] { 3, 1 });
		// Old records are chosen so the count of 6s keeps its larger old value while the count of
		// 12s rises.
		VoRemember.Int("RecordRank", 4);
		VoRemember.CryptoInt("RecordMost2", 5);
		VoRemember.CryptoInt("RecordMost3", 1);
		Start();

		Session.Run("swipe up");
		// The left column slides up one slot and the forecast 2 enters at its bottom; the first
		// bagged number, 3, becomes the new forecast.
		Assert.Equal("1 3 6 12 / 3 6 12 24 / 6 12 24 48 / 2 . 6 12", BoardText());
		Assert.Equal(3, Session.Forecast());
		Assert.Equal("threes_pre_3", Threes.I.ui.futureSprite[0].GetTextureName());
		// The bottom row closes its gap and the 3 enters at the right end, leaving kDeadBoard.
		Session.Run("left");
		Assert.Equal(kDeadBoard, BoardText());
		Assert.Equal(GameState.LOST, Threes.state);

		// A key counts it: ones and twos turn over at once, the other cards one by one.
		EngineHost.PressKey(KeyCode.Return);
		EngineHost.Seconds(0.3f);
		// (0, 3) holds the 1 at the top left and (0, 0) the 2 at the bottom left; (1, 3) holds a
		// 3, still face up after 0.3 seconds.
		Assert.True(Threes.GetSlot(0, 3).tile.isDead && Threes.GetSlot(0, 0).tile.isDead);
		Assert.False(Threes.GetSlot(1, 3).tile.isDead);
		Session.Run("wait 6");
		Assert.Equal(kDeadScore, Threes.score);
		Assert.Equal(kDeadScore.ToString(), Threes.I.ui.info.text);
		// Records follow card ranks, with 3 through 48 as ranks 1 to 5. The 48 raises RecordRank
		// from 4 to 5, three 3s give RecordMost1 3, and four 12s raise RecordMost3 from 1 to 4.
		// RecordMost2 keeps its old 5 though the board has four 6s, so each record keeps the
		// larger value.
		Assert.Equal(5, VoRemember.Int("RecordRank"));
		Assert.Equal(3, VoRemember.CryptoInt("RecordMost1"));
		Assert.Equal(5, VoRemember.CryptoInt("RecordMost2"));
		Assert.Equal(4, VoRemember.CryptoInt("RecordMost3"));
		Assert.Equal(1, VoRemember.CryptoInt("RecordMost5"));

		Session.Run("swipe left");
		Assert.True(Shown("NameMenu"));
		Assert.Null(Session.Board());
	}

	[Fact]
	public void QuitDuringAGameResumesTheSameBoardForecastAndSpawns() {
		SaveGame("1 . . 3 / . 2 . . / . . 6 . / 3 . . 1", 2, numMoves: 9, numbers: new[] { 3, 3, 1, 2, 1, 2, 3 });
		Start();
		// The tenth move is written at once.
		Session.Run("left");
		int[] tenth = Session.Board();
		for (int i = 0; i < tenth.Length; i++) {
			Assert.Equal(tenth[i], SavedGrid(i));
		}
		Session.Run("up");
		string board = BoardText();
		// The bag started 3, 3, so after two moves the forecast is the second 3, and 1, 2, 1, 2, 3
		// are still to come.
		Assert.Equal(3, Session.Forecast());
		// What "quit" does; the game then plays on here to show the cards that were to come.
		EngineHost.Quit();
		Assert.Equal(new[] { 1, 2, 1, 2, 3 }, NextForecasts(5));

		// The process ends after the quit: nothing more is written.
		EngineHost.Reset();
		// A different seed on the second start shows that the resumed board, forecast and later
		// spawns come from the save, not from the random state.
		Start(9);
		Assert.Equal(board, BoardText());
		Assert.Equal(3, Session.Forecast());
		Assert.False(Shown("MainMenu"));
		Assert.Equal(new[] { 1, 2, 1, 2, 3 }, NextForecasts(5));
	}

	// The forecasts after each of n moves that change the board.
	static List<int> NextForecasts(int n) {
		string[] moves = { "left", "down", "right", "up" };
		List<int> forecasts = new List<int>();
		// Moves cycle left, down, right, up, and only moves that change the board count. The
		// 40-try limit stops a stuck board from looping; fewer than n forecasts then come back and
		// the caller's comparison fails.
		for (int i = 0; forecasts.Count < n && i < 40; i++) {
			string before = BoardText();
			Session.Run(moves[i % moves.Length]);
			if (BoardText() != before) {
				forecasts.Add(Session.Forecast());
			}
		}
		return forecasts;
	}

	[Theory]
	[InlineData(1, "")]
	[InlineData(2, "558")]
	public void AGameSavedWhileLostResumesLostOrCounted(int endGameState, string shownScore) {
		// endGameState 1 resumes a lost game not yet counted, showing "Out of Moves!" and an empty
		// score; 2 resumes it counted, showing kDeadScore (558) with curScore set.
		SaveGame(kDeadBoard, 3, endGameState: endGameState);
		Start();
		Assert.Equal(GameState.LOST, Threes.state);
		Assert.Equal(kDeadBoard, BoardText());
		Assert.Equal(shownScore, Threes.I.ui.info.text);
		Assert.Equal(endGameState == 1, Session.TextLines().Contains("Out of Moves!"));
		Assert.Equal(endGameState == 2, Threes.curScore != null);
	}

	[Fact]
	public void TutorialSkipStartsARealGameAndTheTutorialIsShownOnce() {
		// With nothing saved, the first start runs the tutorial as a playing game, with the skip
		// menu and no main menu.
		Start();
		Assert.True(Tutorial.IsActive());
		Assert.True(Shown("SkipMenu"));
		Assert.False(Shown("MainMenu"));
		Assert.Equal(GameState.PLAYING, Threes.state);

		Session.Run("press Skip");
		Assert.False(Tutorial.IsActive());
		Assert.True(Shown("MidgameMenu"));
		Assert.Equal(GameState.PLAYING, Threes.state);
		Session.Run("left");
		string board = BoardText();
		Session.Run("quit");

		// Skipping counts as finishing the tutorial, and the move made after it was saved: the
		// next start has no tutorial and resumes that board.
		Restart();
		Start();
		Assert.False(Tutorial.IsActive());
		Assert.False(Shown("SkipMenu"));
		Assert.Equal(board, BoardText());
	}

	[Fact]
	public void LosingThePracticeGameEndsTheTutorialAndCountsIt() {
		Start(3);
		KeyCode[] keys = { KeyCode.LeftArrow, KeyCode.UpArrow, KeyCode.RightArrow, KeyCode.DownArrow };
		// Arrows in turn, 8 frames apart, until the practice game is lost; 400 presses bound the
		// loop, and seed 3 makes the run repeat.
		for (int i = 0; Threes.state == GameState.PLAYING && i < 400; i++) {
			EngineHost.PressKey(keys[i % keys.Length]);
			EngineHost.Frames(8);
		}
		Assert.Equal(GameState.LOST, Threes.state);
		Session.Run("wait 1");
		Assert.False(Tutorial.IsActive());
		Assert.False(Shown("SkipMenu"));
		Assert.True(VoRemember.Bool("CompletedTutorial"));

		// The first enter counts the lost game, which sets curScore; the second leaves for the
		// name menu.
		Session.Run("enter");
		Session.Run("wait 6");
		Assert.NotNull(Threes.curScore);
		Session.Run("enter");
		Assert.True(Shown("NameMenu"));

		Restart();
		// Ending the tutorial this way leaves no game in progress, so the next start shows the
		// main menu.
		Start();
		Assert.False(Tutorial.IsActive());
		Assert.True(Shown("MainMenu"));
	}

	[Fact]
	public void MainMenuPlayStartsOrResumesAndPauseSavesToTheMainMenu() {
		// Current version and a finished tutorial but no game in progress: the start goes to the
		// main menu with no board.
		VoRemember.String("Version", VoRemember.kCurrentVersion);
		VoRemember.Bool("CompletedTutorial", true);
		Start();
		Assert.True(Shown("MainMenu"));
		Assert.Null(Session.Board());

		Session.Run("press Play");
		Assert.False(Shown("MainMenu"));
		Assert.True(Shown("MidgameMenu"));
		Assert.Equal(GameState.PLAYING, Threes.state);
		Session.Run("down");
		int[] board = Session.Board();
		int forecast = Session.Forecast();

		// Pause returns to the main menu but keeps the game in progress and writes every slot of
		// the board.
		Session.Run("press Pause");
		Assert.True(Shown("MainMenu"));
		Assert.Equal(GameState.MENU, Threes.state);
		Assert.True(Threes.InProgress());
		for (int i = 0; i < board.Length; i++) {
			Assert.Equal(board[i], SavedGrid(i));
		}

		Session.Run("press Play");
		Assert.Equal(Text(board), BoardText());
		Assert.Equal(forecast, Session.Forecast());
	}

	[Fact]
	public void AButtonDisabledWhileHeldLetsGoWhenTheFingerLeaves() {
		VoRemember.String("Version", VoRemember.kCurrentVersion);
		VoRemember.Bool("CompletedTutorial", true);
		Start();
		// Play is found among the main menu's buttons by name; ButtonPoint gives the screen point
		// that touches it.
		SimpleButton play = Threes.I.ui.mainMenu.GetComponentsInChildren<SimpleButton>().First(button => button.name == "Play");
		Vector2 screen = Session.ButtonPoint(play);
		EngineHost.TouchDown(screen);
		EngineHost.Frame();
		Assert.Same(play, SimpleButton.currentButton);
		Assert.Equal(play.downTexture, play.sprite.GetTextureName());

		// The button is disabled while held, then the touch moves 400 units up, off it; one frame
		// later it is no longer current and shows its up texture.
		play.disabled = true;
		EngineHost.TouchMove(screen + new Vector2(0f, 400f));
		EngineHost.Frame();
		Assert.Null(SimpleButton.currentButton);
		Assert.Equal(play.upTexture, play.sprite.GetTextureName());
	}
}
