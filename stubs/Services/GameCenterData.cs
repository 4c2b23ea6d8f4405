// Stand-in for the Game Center friends/challenges service (GameCenterData): never signed in, no friends, no challenges.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameCenterData : MonoBehaviour {
	public class PlayerInfo {
		public string name = string.Empty;
		public string profileImage = string.Empty;
	}

	// One friend's progress on a leaderboard (the members ChallengeItem reads from the game's ChallengeData).
	public class ChallengeEntry {
		public int progress;
		public string playerId = string.Empty;
	}

	public static bool loggedIn = false;
	public static float lastUpdate = 0;
	public static PlayerInfo playerData = new PlayerInfo();
	public static Dictionary<string, PlayerInfo> friendData = new Dictionary<string, PlayerInfo>();
	public static Dictionary<string, List<ChallengeEntry>> challengeData = new Dictionary<string, List<ChallengeEntry>>();

	public void Initialize() {
		Debug.Log("GameCenterData: Initialize (no service, signed out)");
	}
}
