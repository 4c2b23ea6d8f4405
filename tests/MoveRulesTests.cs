using Host;
using Xunit;

/// <summary>
/// The rules of a move, played on boards saved as the game saves them: shifts and merges, where
/// and what a card enters, the bonus card, the end and the count.
/// </summary>
public class MoveRulesTests : EngineTest {
	// Three rows that a left move cannot change.
	const string kBlockedRows = "3 6 3 6 / 6 3 6 3 / 3 6 3 6 / ";

	[Theory]
	[InlineData("1 2 3 3", "3 3 3 2")]     // 1 and 2 make 3; the cards behind follow
	[InlineData("3 3 3 3", "6 3 3 2")]     // one merge a line
	[InlineData("6 12 12 24", "6 24 24 2")] // equal cards double, unequal ones stay
	[InlineData("1 1 2 .", "1 3 . 2")]     // ones do not merge, nor twos
	[InlineData(". 1 . 2", "1 . 2 2")]     // a card moves one slot
	[InlineData("1 3 6 .", "1 3 6 .")]     // blocked: nothing moves, nothing enters
	[InlineData("3 6 3 6", "3 6 3 6")]     // blocked on a full board that can still move up
	public void ALineMovesAndTheForecastEntersBehindIt(string before, string after) {
		GameTests.SaveGame(kBlockedRows + before, 2);
		GameTests.Start();
		Session.Run("left");
		Assert.Equal(kBlockedRows + after, GameTests.BoardText());
		Assert.Equal(GameState.PLAYING, Threes.state);
		bool moved = before != after;
		Assert.Equal(moved ? 1 : 0, Threes.numMoves);
		Assert.Equal(moved ? 3 : 2, Session.Forecast());
	}

	[Fact]
	public void ABonusCardEntersAtTheBottomOfAColumnThatMovedUp() {
		// Columns 0 and 2 move up; 1 and 3 are blocked.
		GameTests.SaveGame("3 3 6 6 / 6 6 12 3 / 2 3 . 6 / 1 6 3 12", 48);
		GameTests.Start();
		Session.Run("up");
		int[] board = Session.Board();
		int left = board[Threes.OneDeeMax(0, 0)];
		int right = board[Threes.OneDeeMax(2, 0)];
		board[Threes.OneDeeMax(0, 0)] = 0;
		board[Threes.OneDeeMax(2, 0)] = 0;
		Assert.Equal("3 3 6 6 / 6 6 12 3 / 3 3 3 6 / . 6 . 12", GameTests.Text(board));
		// One card, as forecast or up to two ranks below.
		Assert.True(left == 0 ^ right == 0);
		Assert.Contains(left + right, new[] { 12, 24, 48 });
	}

	[Theory]
	[InlineData(96, 21, 12)]  // after 21 moves, three ranks below the best card
	[InlineData(48, 21, 6)]   // never below a 6
	[InlineData(24, 21, 3)]   // best card too low: a number card
	[InlineData(96, 20, 3)]   // too early
	public void BonusCardIsForecastWhenItsTurnComes(int best, int numMoves, int forecast) {
		GameTests.SaveGame(best + " 3 6 3 / 3 6 3 6 / 6 3 6 3 / . 1 3 6", 2, numMoves: numMoves, bonusDue: true);
		GameTests.Start();
		Session.Run("left");
		Assert.Equal(best + " 3 6 3 / 3 6 3 6 / 6 3 6 3 / 1 3 6 2", GameTests.BoardText());
		Assert.Equal(forecast, Session.Forecast());
	}

	[Fact]
	public void AMoveOnADeadBoardEndsTheGameAndEachCardCountsThreeToItsRank() {
		const string dead = "6144 3 1536 2 / 3 3072 1 768 / 384 1 192 96 / 2 48 24 12";
		GameTests.SaveGame(dead, 2);
		GameTests.Start();
		Assert.Equal(GameState.PLAYING, Threes.state);
		Session.Run("left");
		Assert.Equal(GameState.LOST, Threes.state);
		Assert.Equal(dead, GameTests.BoardText());

		Session.Run("tap 320 300");
		Session.Run("wait 6");
		int score = 531441 + 3 + 59049 + 3 + 177147 + 19683 + 6561 + 2187 + 729 + 243 + 81 + 27;
		Assert.Equal(score, Threes.score);
		Assert.Equal("797,154", Threes.I.ui.info.text);
		Assert.Equal(score, Threes.curScore.score);
		Assert.Equal(12, Threes.curScore.rank);
	}
}
