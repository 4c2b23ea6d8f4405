/**
   Score class that stores a score and other variables (name, rank, etc)
 */

using System;

[System.Serializable]
public class Score {
	/* Public Variables */
	public static int kMaxNameLength = 24;

	public string name;
	public int score;
	public int rank;
	public int[] values;
	public bool local;
	public DateTime startTimestamp;
	public DateTime endTimestamp;
	/// <summary>
	/// Set by Parse and Save; LoadStartTime and IsVisible both need it to be true.
	/// </summary>
	public bool loadSucceeded;

	/* Public functions */
	public Score() {}

	public Score(string board, int place, string device = "") {
		Load(board, place, device);
	}

	/// <summary>
	/// An empty or null device loads this device's own slot. Any other device id reads that
	/// device's synced keys, but only on Play Store or Amazon builds while logged in, or on
	/// GameCircle. Otherwise nothing is read and values stay all zero, which Scoreboard uses to
	/// skip the entry.
	/// </summary>
	public void Load(string board, int place, string device = "") {
		NullArgsToEmpty(ref device, ref board);

		string suffix = "";
		// Board X, place 2 and an empty device give the suffix X2 followed by the local id, read
		// under the key scoreX2 followed by that id.
		SetDeviceAndSuffix(ref device, ref board, ref place, ref suffix);

		ClearValues();

		if(local) {
			LoadLocal(ref suffix);
		} else {
			string key = "";
			MakeKey(ref key, ref suffix);

			if((BuildManager.type == BuildType.PlayStore || BuildManager.type == BuildType.Amazon) && GooglePlayData.I.IsLoggedIn()) {
				loadSucceeded = Parse(VoRemember.String(key));
				LoadStartTime(VoRemember.String(key + "StartTime"));
			} else if(BuildManager.type == BuildType.AmazonGameCircle) {
				loadSucceeded = Parse(VoRemember.String(key));
				LoadStartTime(VoRemember.String(key + "StartTime"));
			}
		}
	}

	private void NullArgsToEmpty(ref string device, ref string board) {
		if(device == null) device = "";
		if(board == null) board = "";
	}

	private void SetDeviceAndSuffix(ref string device, ref string board, ref int place, ref string suffix) {
		local = device.Length == 0;
		device = local ? VoDevices.localId : device;

		suffix = board + place + device;
	}

	private void ClearValues() {
		values = new int[Threes.kMaxGridLength];
	}

	private void LoadLocal(ref string suffix) {
		// The onlyLocalSave flag is held true only around the two local reads and is cleared again
		// afterwards.
		VoRemember.onlyLocalSave = true;
		loadSucceeded = Parse(VoRemember.String("score" + suffix));
		LoadStartTime(VoRemember.String("score" + suffix + "StartTime"));
		VoRemember.onlyLocalSave = false;
	}

	private void MakeKey(ref string key, ref string suffix) {
		key = "score" + suffix;
	}

	private void LoadScoreString(ref string key) {
		string scoreString = "";
		if(scoreString == null) scoreString = "";

		loadSucceeded = Parse (scoreString);
	}

	private void LoadStartString(ref string key) {
		string startKey = "";
		string startString = "";

		MakeStartKey(ref key, ref startKey);
		ReadStartString(ref startKey, ref startString);
		NullStartToEmpty(ref startString);
		ApplyStartTime(ref startString);
	}

	private void MakeStartKey(ref string key, ref string startKey) {
		startKey = key + "StartTime";
	}

	private void ReadStartString(ref string startKey, ref string startString) {
	}

	private void NullStartToEmpty(ref string startString) {
		if(startString == null) startString = "";
	}

	private void ApplyStartTime(ref string startString) {
		LoadStartTime(startString);
	}

	private void LoadStartTime(string timeString) {
		// Must run after Parse, since a failed parse also drops the start time to the default.
		if(!loadSucceeded || timeString.Length == 0) {
			startTimestamp = default(DateTime);
			return;
		}

		startTimestamp = DateTime.FromBinary(System.Convert.ToInt64(timeString));
	}

	/// <summary>
	/// Always writes under the local id, so only this device's slots are saved.
	/// </summary>
	public void Save(string board, int place) {
		string suffix = board + place + VoDevices.localId;

		VoRemember.String("score" + suffix, GenerateScoreString());
		VoRemember.String("score" + suffix + "StartTime", startTimestamp.ToBinary().ToString());
		loadSucceeded = true;
	}

	/// <summary>
	/// For example, name A, score 120 and rank 5 give A;120;5; followed by every grid value with a
	/// comma after each, then ; and the end time as DateTime.ToBinary text.
	/// </summary>
	public string GenerateScoreString() {
		string scoreString = "";

		scoreString += name + ";";
		scoreString += score + ";";
		scoreString += rank + ";";

		for(int i = 0; i < Threes.kMaxGridLength; i++) {
			scoreString += values[i] + ",";
		}

		scoreString += ";";
		scoreString += endTimestamp.ToBinary().ToString();

		return scoreString;
	}

	public bool Parse(string scoreString) {
		if(scoreString == null) return false;
		if(scoreString.Length == 0) return false;

		string[] components = scoreString.Split(";"[0]);
		// Any other part count is kept as a zeroed CORRUPTED entry and is still reported as
		// loaded.
		if(components.Length < 4 || components.Length > 5) {
			name = "CORRUPTED";
			score = 0;
			rank = 0;
			values = new int[Threes.kMaxGridLength];

			return true;
		}

		name = components[0];
		score = int.Parse(components[1]);
		rank = int.Parse(components[2]);

		values = new int[Threes.kMaxGridLength];
		string[] valueStrings = components[3].Split(","[0]);
		// The trailing comma leaves an empty last piece; with a full grid the loop stops at
		// kMaxGridLength before reaching it.
		for(int i = 0; i < valueStrings.Length && i < Threes.kMaxGridLength; i++) {
			values[i] = int.Parse(valueStrings[i]);
		}

		// A four-part string leaves the end time at the default, the earliest DateTime, so
		// IsVisible passes it only while clearDate is also the default.
		endTimestamp = default(DateTime);

		if(components.Length == 5) {
			endTimestamp = DateTime.FromBinary(System.Convert.ToInt64(components[4]));
		}

		return true;
	}

	public bool Equals(Score other) {
		// Only score and name are compared; rank, grid and timestamps are ignored.
		return this.score == other.score && this.name == other.name;
	}

	public bool IsVisible() {
		return endTimestamp >= Scoreboard.clearDate && loadSucceeded;
	}

	public override string ToString() {
		return GenerateScoreString();
	}
}
