/*
 * Keeps up to 16 scores per board for this device in persistent storage. It merges the visible
 * ones with scores synced from other devices into a sorted list of at most 12 for display.
 * Initialize loads the local slots from a stored count. On Play Store, Amazon and GameCircle
 * builds it also listens for cloud loads, then rebuilds the list and reports its top score.
 * AddScore places a new score, sorts and rewrites every local slot, rebuilds the list and reports
 * the score. A static clear date, shared by all boards, hides scores that ended before it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[System.Serializable]
public class Scoreboard {
	/* CLASS VARIABLES */
	public static int kMaxDisplayScores = 12;
	public static int kMaxScores = 16;
	/// <summary>
	/// Reloaded from storage on every rebuild, so SetClearDate is the way to change it.
	/// </summary>
	public static DateTime clearDate;

	public string name;
	public int numLocalScores;
	
	private Score[] localScores;
	private Score[] allScores;

	public Scoreboard(string boardName) {
		this.Initialize(boardName);
	}

	public void Initialize(string boardName) {
		name = boardName;
		// Every slot holds a Score, so sorting all 16 never meets an empty entry; unused slots
		// score 0 and sink to the end.
		localScores = new Score[kMaxScores];

		for(int i = 0; i < kMaxScores; i++) {
			localScores[i] = new Score();
		}

		numLocalScores = VoRemember.Int("ScoreCount" + name + VoDevices.localId);
		for(int i = 0; i < numLocalScores; i++) {
			localScores[i].Load(name, i);
		}

		allScores = GetAllScores();

		if(BuildManager.type == BuildType.PlayStore || BuildManager.type == BuildType.Amazon) {
			GooglePlayData.I.CloudDataLoaded += this.CloudUpdatedEvent;
		} else if(BuildManager.type == BuildType.AmazonGameCircle) {
			GameCircleData.I.CloudDataLoaded += this.CloudUpdatedEvent;
		}
	}

	public void SetClearDate(DateTime dt) {
		clearDate = dt;
		VoRemember.String("ScoreClearDate", dt.ToBinary().ToString());
		VoRemember.Flush();

		Rescore();
	}

	public bool AddScore(Score score) {
		score.endTimestamp = Threes.finishTime;

		if(numLocalScores < kMaxScores) {
			localScores[numLocalScores] = score;
			numLocalScores++;
		} else {
			// A hidden score is replaced first; otherwise the lowest score strictly below the new
			// one is replaced. If a full board's lowest score is 300, a new 250 or 300 is refused
			// and nothing is saved or reported, while a new 400 takes that slot.
			int lowestScore = int.MaxValue;
			int lowestIndex = -1;

			for(int i = 0; i < numLocalScores; i++) {
				Score thisScore = localScores[i];

				if(!thisScore.IsVisible()) {
					lowestIndex = i;
					break;
				}

				if(thisScore.score < lowestScore && thisScore.score < score.score) {
					lowestScore = thisScore.score;
					lowestIndex = i;
				}
			}

			if(lowestIndex == -1) return false;

			localScores[lowestIndex] = score;
		}

		// Sorting the full array before saving keeps slot i stored under place i, in best-first
		// order.
		localScores = Sort(localScores);

		VoRemember.Int("ScoreCount" + name + VoDevices.localId, numLocalScores);
		for(int i = 0; i < numLocalScores; i++) {
			localScores[i].Save(name, i);
		}
		VoRemember.Flush();

		allScores = GetAllScores();

		ReportScore(score);

		return true;
	}

	public void ReportScore(Score score) {
		if(score == null) return;

		if(BuildManager.type == BuildType.PlayStore || BuildManager.type == BuildType.Amazon) {
			GooglePlayData.I.EarnScore(Threes.GetValue(score.rank), name + "Rank", true);
			GooglePlayData.I.EarnScore(score.score, name + "Score", true);

			if(GooglePlayData.I.IsLoggedIn()) {
				GooglePlayData.I.ReportScore(score.score, name + "Score");
				GooglePlayData.I.ReportScore(Threes.GetValue(score.rank), name + "Rank");
			}

			// Speed runs count only past the supported tiles and only with both timestamps set.
			// This service gets milliseconds, while GameCircle below gets seconds.
			if(score.rank > Threes.kMaxSupportedTiles) {
				if(score.startTimestamp != default(DateTime)) {
					if(score.endTimestamp != default(DateTime)) {
						TimeSpan time = score.endTimestamp - score.startTimestamp;
						var milliseconds = time.TotalMilliseconds;

						GooglePlayData.I.ReportScore((long)milliseconds, "SpeedRun");
					}
				}
			}
		} else if(BuildManager.type == BuildType.AmazonGameCircle) {
			GameCircleData.I.EarnScore(Threes.GetValue(score.rank), name + "Rank", true);
			bool newScore = GameCircleData.I.EarnScore(score.score, name + "Score", true);

			if(GameCircleData.I.IsLoggedIn()) {
				// Here scores are reported only when EarnScore returns false.
				if(!newScore) {
					GameCircleData.I.ReportScore(score.score, name + "Score");
					GameCircleData.I.ReportScore(Threes.GetValue(score.rank), name + "Rank");
				}
			}

			if(score.rank > Threes.kMaxSupportedTiles) {
				if(score.startTimestamp != default(DateTime)) {
					if(score.endTimestamp != default(DateTime)) {
						TimeSpan time = score.endTimestamp - score.startTimestamp;
						var seconds = time.TotalSeconds;

						GameCircleData.I.ReportScore((long)seconds, "SpeedRun");
					}
				}
			}
		}
	}

	private void CloudUpdatedEvent(List<object> keys) {
		VoDevices.CalculateDeviceCounts();
		Rescore();

		if(allScores.Length > 0) ReportScore(allScores[0]);
	}

	public void Rescore() {
		allScores = GetAllScores();
	}

	public Score[] GetScores() {
		return allScores;
	}

	private Score[] GetAllScores() {
		string timeString = VoRemember.String("ScoreClearDate");
		// With no stored date, the default and earliest DateTime hides nothing that loaded.
		clearDate = timeString.Length == 0 ? default(DateTime) : DateTime.FromBinary(Convert.ToInt64(timeString));

		int numDevices = VoDevices.Count();
		List<Score> allScores = new List<Score>();

		for(int i = 0; i < numLocalScores; i++) {
			if(!localScores[i].IsVisible()) {
				continue;
			}
			allScores.Add(localScores[i]);
		}

		for(int i = 0; i < numDevices; i++) {
			// This device's scores came from localScores above.
			if(i == VoDevices.localIndex) continue;

			string deviceId = VoDevices.GetDeviceId(i);

			int cloudScoreCount = 0;
			if((BuildManager.type == BuildType.PlayStore || BuildManager.type == BuildType.Amazon) && GooglePlayData.I.IsLoggedIn()) {
				cloudScoreCount = VoRemember.Int("ScoreCount" + name + deviceId);
			} else if(BuildManager.type == BuildType.AmazonGameCircle) {
				cloudScoreCount = VoRemember.Int("ScoreCount" + name + deviceId);
			}

			for(int j = 0; j < cloudScoreCount; j++) {
				Score score = new Score(name, j, deviceId);
				// A score that was never read keeps its zeroed grid, so a first value of 0 marks
				// it as missing.
				if(score.values[0] == 0) continue;
				if(!score.IsVisible()) continue;
				
				allScores.Add(new Score(name, j, deviceId));
			}
		}

		Score[] returnScores = Sort(allScores.ToArray(), Mathf.Min(allScores.Count, kMaxDisplayScores));

		return returnScores;
	}

	/// <summary>
	/// Insertion sort in place: best score first, and higher rank first on ties; equal entries keep
	/// their order. The caller's array is reordered and its first numScores entries are copied out,
	/// so scores of 100, 300 and 200 come back as 300, 200 and 100.
	/// </summary>
	public static Score[] Sort(Score[] scores, int numScores = -1) {
		if(numScores == -1) numScores = scores.Length;

		for (int j = 1; j < scores.Length; j++) {
			Score currentScore = scores[j];
			int i = j - 1;

			bool breakMe = false;
			while(!breakMe) {
				if(scores[i].score < currentScore.score || (scores[i].score == currentScore.score && scores[i].rank < currentScore.rank)) {
					scores[i + 1] = scores[i];
					i--;
					breakMe = i < 0;
				} else {
					breakMe = true;
				}
			}

			scores[i + 1] = currentScore;
		}

		Score[] returnScores = new Score[numScores];
		for(int i = 0; i < numScores; i++) {
			returnScores[i] = scores[i];
		}

		return returnScores;
	}

	public Score GetHighScoreObject() {
		// These read the head of the sorted list; an empty list gives null or 0.
		if(allScores.Length == 0) {
			return null;
		}
		return allScores[0];
	}

	public int GetHighScore() {
		if(allScores.Length == 0) {
			return 0;
		}

		return allScores[0].score;
	}

	public int GetHighRank() {
		if(allScores.Length == 0) {
			return 0;
		}

		return allScores[0].rank;
	}

	/* END LOGIC */
}
