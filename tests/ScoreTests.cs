/*
 * Checks that a Score written by GenerateScoreString reads back field for field through Parse, and
 * that text Parse cannot read still returns true but resets the score to a corrupted entry.
 */
using System;
using System.Linq;
using Xunit;

public class ScoreTests {
	[Fact]
	public void StringRoundTrip() {
		var score = new Score { name = "Ann", score = 1234, rank = 7, values = Enumerable.Range(1, 16).ToArray(), endTimestamp = new DateTime(2021, 3, 4, 5, 6, 7) };
		var parsed = new Score();
		Assert.True(parsed.Parse(score.GenerateScoreString()));
		Assert.Equal("Ann", parsed.name);
		Assert.Equal(1234, parsed.score);
		Assert.Equal(7, parsed.rank);
		Assert.Equal(score.values, parsed.values);
		Assert.Equal(score.endTimestamp, parsed.endTimestamp);
	}

	[Fact]
	public void MalformedStringIsCorrupted() {
		var parsed = new Score { name = "Ann", score = 99 };
		// The earlier name and score are overwritten, not kept, when the text is unreadable.
		Assert.True(parsed.Parse("not a score"));
		Assert.Equal("CORRUPTED", parsed.name);
		Assert.Equal(0, parsed.score);
	}
}
