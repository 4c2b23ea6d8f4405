// Stand-in for the Android device bridge (AndroidHelper): plain values and log lines.
using System;
using UnityEngine;

public static class AndroidHelper {
	// The bucket nearest Screen.dpi; an unknown dpi (0) counts as 160, Android's default.
	public static AndroidScreenDpi GetScreenDPI() {
		float dpi = Screen.dpi > 0 ? Screen.dpi : 160;
		AndroidScreenDpi nearest = AndroidScreenDpi.DPI_120;
		foreach (AndroidScreenDpi bucket in Enum.GetValues(typeof(AndroidScreenDpi))) {
			if (Math.Abs(dpi - (int)bucket) < Math.Abs(dpi - (int)nearest)) nearest = bucket;
		}
		return nearest;
	}

	public static int GetMaxTextureSize() {
		return 4096;
	}

	public static bool IsGroot() {
		return false;
	}

	public static void SetStatusBarState(bool state) {
		Debug.Log("AndroidHelper: status bar " + (state ? "shown" : "hidden"));
	}

	public static void UpdateHeroWidget(string scoreTitle, string highScore, string cardTitle, string bestCard, int rank) {
		Debug.Log("AndroidHelper: hero widget " + scoreTitle + " " + highScore + ", " + cardTitle + " " + bestCard + ", rank " + rank);
	}
}
