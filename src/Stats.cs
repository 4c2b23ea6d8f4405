/*
 * Keeps every finished game's score and rank in static parallel lists, along with the best score
 * and a flag for each rank reached, and stores them as one string under INDEX_MASTER. RecordGame
 * appends the current score and saves. Load first migrates any data kept in the older per-key
 * format, then parses the string and swaps in all fields at once. ClearAll wipes the stored string
 * with a single level of undo, and RecordFakeGame feeds a random game through RecordGame.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class Stats {
	/* Constants*/
	public const string INDEX_MASTER = "STATS_MasterString";

	/* Class Fields */
	public static int numGames = 0;
	public static int maxScore = 0;
	public static List<int> ranks = new List<int>();
	public static List<int> scores = new List<int>();
	/// <summary>
	/// Indexed by rank minus 1, so ranks run from 1 to 13.
	/// </summary>
	public static bool[] rankFound = new bool[13];
	public static bool alreadyLoaded = false;
	public static string undoString = "";

	/* Class Methods */
	public static void RecordGame() {
		Score thisScore = Threes.curScore;

		// Do max score
		maxScore = Mathf.Max(maxScore, thisScore.score);

		// Do scores
		scores.Add(thisScore.score);

		// Do ranks
		ranks.Add(thisScore.rank);
		rankFound[thisScore.rank - 1] = true;

		numGames++;

		Save();
	}

	public static void Save() {
		VoRemember.String(Stats.INDEX_MASTER, GenerateMasterString());
	}
	
	public static string GenerateMasterString() {
		int localMax = 0;

		string masterString = "";
		for(int i = 0; i < numGames; i++) {
			int thisScore = scores[i];
			int thisRank = ranks[i];

			// Load reads the first two characters of each entry as the rank and the rest as the
			// score, so 051234 is rank 5 with score 1234.
			masterString += thisRank.PrependZeroes(2) + thisScore + "|";
			localMax = Mathf.Max(localMax, thisScore);
		}

		return masterString;
	}
	
	public static void Load() {
		Stats.ConvertFromOldSystem();

		int localNumGames = 0;
		int localMaxScore = 0;

		/* Initialize lists and arrays */
		var localRanks = new List<int>();
		var localScores = new List<int>();
		bool[] localRankFound = new bool[13];

		/* Get main index string, separate the items */
		string masterString = VoRemember.String(Stats.INDEX_MASTER);

		if(masterString.Length != 0) {
			string[] scoreStrings = masterString.Split('|');

			foreach(string scoreString in scoreStrings) {
				// The trailing separator leaves an empty last piece.
				if(scoreString.Length == 0) continue;

				int rank = int.Parse(scoreString.Substring(0, 2));
				int score = int.Parse(scoreString.Substring(2));

				localMaxScore = Mathf.Max(localMaxScore, score);
				localScores.Add(score);
				localRanks.Add(rank);
				localRankFound[rank - 1] = true;


				localNumGames++;
			}
		}

		Stats.numGames = localNumGames;
		Stats.maxScore = localMaxScore;

		Stats.scores = localScores.ToList();
		Stats.ranks = localRanks.ToList();
		Stats.rankFound = localRankFound;

		Stats.alreadyLoaded = true;
	}

	public static void ClearAll() {
		// There is only one undo level: a second ClearAll stores an empty string, and UnclearAll
		// then restores nothing.
		undoString = GenerateMasterString();

		VoRemember.Forget(INDEX_MASTER);
		VoRemember.Flush();
		Load();
	}

	public static void UnclearAll() {
		VoRemember.String(INDEX_MASTER, undoString);
		Load();
	}

	public static void RecordFakeGame(int minRank, int maxRank) {
		Score fakeScore = new Score("", 0, "");

		int fakeScoreAmount = 0;
		// Random.Range with ints excludes the upper bound, hence maxRank + 1; lower tiles come
		// from ranks 1 to fakeRank − 1.
		int fakeRank = UnityEngine.Random.Range(minRank, maxRank + 1);

		for(int i = 0; i < 15; i++) {
			// The first six draws always count and the other nine each count half the time, so 6
			// to 15 lower tiles plus one tile at fakeRank make up the score.
			if(i > 5 && UnityEngine.Random.value < 0.5f) continue;

			fakeScoreAmount += Threes.GetScore(Threes.GetValue(UnityEngine.Random.Range(1, fakeRank)));
		}
		fakeScoreAmount += Threes.GetScore(Threes.GetValue(fakeRank));

		fakeScore.score = fakeScoreAmount;
		fakeScore.rank = fakeRank;

		Threes.curScore = fakeScore;
		RecordGame();
	}

	public static bool FoundRank(int rank) {
		return rankFound[rank-1];
	}

	public static int GetScore(int gameIndex) {
		return scores[gameIndex];
	}

	public static int GetRank(int gameIndex) {
		return ranks[gameIndex];
	}

	public static int GetNumGames() {
		return numGames;
	}

	public static int GetMaxScore() {
		return maxScore;
	}

	public static void ConvertFromOldSystem() {
		/* Generic keys for all stat values */
		string oppPre = "STATS_";
		string oppNumGames = "NumGames";
		string oppScoreKey = "GameScore";
		string oppRankKey = "GameHigh";
		string oppRankFoundKey = "RankFound";
		string oppMaxScore = "MaxScore";
		
		/* Get num games */
		int playCount = VoRemember.Int(oppPre + oppNumGames);
		// The old game-count key is deleted at the end, so migration runs only while that key is
		// nonzero.
		if(playCount == 0) return;

		Debug.Log("CONVERTING FROM OLD STAT SYSTEM.....");

		/* Initialize variables */
		int curIndex = -1;
		int rank = 0;
		int testScore = 0;

		maxScore = 0;
		numGames = 0;
		
		do {
			curIndex++;
			testScore = VoRemember.Int(oppPre + curIndex + oppScoreKey);
			rank = VoRemember.Int(oppPre + curIndex + oppRankKey);

			if(testScore != 0 && rank != 0) {
				scores.Add(testScore);
				ranks.Add(rank);
				numGames++;
			}
		} while(curIndex < playCount || testScore != 0);

		// Saving before the old keys are forgotten lets Load, which calls this first, parse the
		// converted games from the master string.
		Save();

		for(int i = playCount; i >= 0; i--) {
			VoRemember.Forget(oppPre + i + oppScoreKey);
			VoRemember.Forget(oppPre + i + oppRankKey);
		}

		for(int i = 0; i <= 13; i++) {
			VoRemember.Forget(oppPre + oppRankFoundKey + i);
		}
		VoRemember.Forget(oppPre + oppMaxScore);
		VoRemember.Forget(oppPre + oppNumGames);
	}
}
