/*
 * Checks that Stats stores each finished game's score and rank and reloads them in order. Load
 * also converts the older layout of one key per value into the single index string and removes the
 * old keys.
 */
using System.Collections.Generic;
using Xunit;

public class StatsTests : EngineTest {
	[Fact]
	public void RecordsSavesAndReloadsHistory() {
		foreach (var (score, rank) in new[] { (120, 4), (3000, 9), (45, 2) }) {
			// RecordGame takes its score and rank from Threes.curScore, so each game is set there
			// first.
			Threes.curScore = new Score { score = score, rank = rank, values = new int[16] };
			Stats.RecordGame();
		}
		Restart();
		// The lists are emptied before Load so the asserted values can only come from storage.
		Stats.scores = new List<int>();
		Stats.ranks = new List<int>();
		Stats.Load();
		Assert.Equal(3, Stats.GetNumGames());
		Assert.Equal(new[] { 120, 3000, 45 }, Stats.scores);
		Assert.Equal(new[] { 4, 9, 2 }, Stats.ranks);
		Assert.Equal(3000, Stats.GetMaxScore());
		Assert.True(Stats.FoundRank(9));
		Assert.False(Stats.FoundRank(3));
	}

	[Fact]
	public void ConvertsOldPerKeyFormat() {
		VoRemember.Int("STATS_NumGames", 3);
		VoRemember.Int("STATS_MaxScore", 3000);
		VoRemember.Int("STATS_RankFound4", 1);
		int[,] games = { { 120, 4 }, { 3000, 9 }, { 45, 2 } };
		for (int i = 0; i < 3; i++) {
			VoRemember.Int("STATS_" + i + "GameScore", games[i, 0]);
			VoRemember.Int("STATS_" + i + "GameHigh", games[i, 1]);
		}
		Restart();
		Stats.Load();
		Assert.Equal(new[] { 120, 3000, 45 }, Stats.scores);
		Assert.Equal(new[] { 4, 9, 2 }, Stats.ranks);
		Assert.Equal(3000, Stats.GetMaxScore());
		// Each game becomes its rank in two digits, then its score, then a bar: rank 4 with score
		// 120 gives 04120|.
		Assert.Equal("04120|093000|0245|", VoRemember.String(Stats.INDEX_MASTER));
		// The old count, per-game and rank-found keys are all gone after the conversion.
		Assert.False(UnityEngine.PlayerPrefs.HasKey("STATS_NumGames"));
		Assert.False(UnityEngine.PlayerPrefs.HasKey("STATS_0GameScore"));
		Assert.False(UnityEngine.PlayerPrefs.HasKey("STATS_RankFound4"));
	}
}
