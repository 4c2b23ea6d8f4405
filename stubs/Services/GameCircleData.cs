// Stand-in for the Amazon GameCircle sign-in service (GameCircleData): not available, never signed in, best earned values kept in PlayerPrefs.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameCircleData : MonoBehaviour {
	static GameCircleData instance;

	// Same object as the game's VoSingleton<GameCircleData>.I: the scene instance, else a new one.
	public static GameCircleData I {
		get {
			if (instance == null) instance = FindObjectOfType<GameCircleData>();
			if (instance == null) instance = new GameObject("GameCircleData").AddComponent<GameCircleData>();
			return instance;
		}
	}

	// Raised with the changed keys after a cloud load; never while signed out.
	[NonSerialized] public Action<List<object>> CloudDataLoaded;

	public bool IsAvailable() {
		return false;
	}

	public bool IsLoggedIn() {
		return false;
	}

	public void Login() {
		Debug.Log("GameCircleData: Login (no service, stays signed out)");
	}

	// True when the value is a new best for id (a signed-in service submits it then, so Scoreboard
	// reports only the others).
	public bool EarnScore(int score, string id, bool flag) {
		string key = "EarnedScoreValue" + id;
		if (score <= PlayerPrefs.GetInt(key)) return false;
		PlayerPrefs.SetInt(key, score);
		return true;
	}

	public void ReportScore(long score, string leaderboardId) {
		Debug.Log("GameCircleData: ReportScore " + score + " to " + leaderboardId);
	}

	public void ReportAchievement(string achievementId, float percent) {
		Debug.Log("GameCircleData: ReportAchievement " + achievementId + " " + percent + "%");
	}

	public void ShowLeaderboards() {
		Debug.Log("GameCircleData: ShowLeaderboards");
	}

	public void ShowAchievements() {
		Debug.Log("GameCircleData: ShowAchievements");
	}
}
