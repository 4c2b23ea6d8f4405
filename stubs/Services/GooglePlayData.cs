// Stand-in for the Google Play Games sign-in service (GooglePlayData): never signed in, best earned values kept in PlayerPrefs.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GooglePlayData : MonoBehaviour {
	static GooglePlayData instance;

	// Same object as the game's VoSingleton<GooglePlayData>.I: the scene instance, else a new one.
	public static GooglePlayData I {
		get {
			if (instance == null) instance = FindObjectOfType<GooglePlayData>();
			if (instance == null) instance = new GameObject("GooglePlayData").AddComponent<GooglePlayData>();
			return instance;
		}
	}

	// Raised with the changed keys after a cloud load; never while signed out.
	[NonSerialized] public Action<List<object>> CloudDataLoaded;

	public void Initialize() {
		Debug.Log("GooglePlayData: Initialize (no service, signed out)");
	}

	public bool WaitingForServerResponse() {
		return false;
	}

	public bool CloudDataInitialSyncDone() {
		return true;
	}

	public bool IsLoggedIn() {
		return false;
	}

	public void EarnScore(int score, string id, bool flag) {
		string key = "EarnedScoreValue" + id;
		if (score > PlayerPrefs.GetInt(key)) PlayerPrefs.SetInt(key, score);
	}

	public void ReportScore(long score, string leaderboardId) {
		Debug.Log("GooglePlayData: ReportScore " + score + " to " + leaderboardId);
	}

	public void ReportAchievement(string achievementId, float percent) {
		Debug.Log("GooglePlayData: ReportAchievement " + achievementId + " " + percent + "%");
	}

	public void SaveState(bool flag) {
		Debug.Log("GooglePlayData: SaveState");
	}

	public void ShowLeaderboard(string leaderboardId) {
		Debug.Log("GooglePlayData: ShowLeaderboard " + leaderboardId);
	}

	public void ShowAchievements() {
		Debug.Log("GooglePlayData: ShowAchievements");
	}
}
