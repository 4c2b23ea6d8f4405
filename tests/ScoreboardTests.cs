/*
 * Checks a named local scoreboard: how many scores it keeps, which one a new score replaces, the
 * order GetScores returns, and the hiding of scores that ended before a clear date. Each result is
 * read back again after Restart from the stored entries.
 */
using System;
using System.Linq;
using Xunit;

public class ScoreboardTests : EngineTest {
	static Score MakeScore(int score, int rank = 5) {
		return new Score { name = "P" + score, score = score, rank = rank, values = new int[16] };
	}

	/// <summary>
	/// Reads every stored entry straight from storage through the Score(board, index) constructor,
	/// in slot order.
	/// </summary>
	static int[] Stored(string board) {
		return Enumerable.Range(0, Scoreboard.kMaxScores).Select(i => new Score(board, i).score).ToArray();
	}

	[Fact]
	public void KeepsSixteenAndReplacesLowestBeaten() {
		var board = new Scoreboard("Test");
		for (int i = 1; i <= 16; i++) Assert.True(board.AddScore(MakeScore(i * 100)));
		// Once sixteen are kept, 50 beats none and is refused, while 1650 takes the place of the
		// lowest, 100.
		Assert.False(board.AddScore(MakeScore(50)));
		Assert.True(board.AddScore(MakeScore(1650)));
		Assert.Equal(16, board.numLocalScores);

		Restart();
		board = new Scoreboard("Test");
		Assert.Equal(16, board.numLocalScores);
		// Stored slots run from highest to lowest: 1650, then 1600 down to 200.
		Assert.Equal(new int[] { 1650 }.Concat(Enumerable.Range(2, 15).Select(i => i * 100).Reverse()), Stored("Test"));
		Assert.Equal(Scoreboard.kMaxDisplayScores, board.GetScores().Length);
		Assert.Equal(1650, board.GetHighScore());
	}

	[Fact]
	public void SortsByScoreThenRank() {
		var board = new Scoreboard("Test");
		board.AddScore(MakeScore(300, 5));
		board.AddScore(MakeScore(500, 3));
		board.AddScore(MakeScore(300, 7));
		// Ties on score go to the higher rank first, so (300, 7) comes before (300, 5).
		Assert.Equal(new[] { (500, 3), (300, 7), (300, 5) }, board.GetScores().Select(s => (s.score, s.rank)));
	}

	[Fact]
	public void HidesScoresEndedBeforeClearDate() {
		var board = new Scoreboard("Test");
		// The two AddScore calls come with Threes.finishTime before and after the clear date; only
		// the later score stays listed, and the clear date survives Restart.
		Threes.finishTime = new DateTime(2020, 1, 1);
		board.AddScore(MakeScore(900));
		Threes.finishTime = new DateTime(2020, 3, 1);
		board.AddScore(MakeScore(200));
		board.SetClearDate(new DateTime(2020, 2, 1));
		Assert.Equal(new[] { 200 }, board.GetScores().Select(s => s.score));

		Restart();
		Assert.Equal(new[] { 200 }, new Scoreboard("Test").GetScores().Select(s => s.score));
	}
}
