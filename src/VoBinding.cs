using UnityEngine;

/// <summary>
/// Analytics calls, written to the log; store links open in the browser.
/// </summary>
public static class VoBinding {
	private static string trackingId = string.Empty;

	public static void Checkpoint(string category, string action, string label = "", int value = 0) {
		Debug.Log("Analytics event: " + category + " / " + action + " / " + label + " / " + value);
	}

	public static void ScreenPoint(string screen) {
		Debug.Log("Analytics screen: " + screen);
	}

	// An empty id resumes the session under the last id.
	public static void GoogleTakeoff(string id) {
		if(id.Length > 0) {
			trackingId = id;
		}
		Debug.Log("Analytics session start: " + trackingId);
	}

	public static void GoogleLand() {
		Debug.Log("Analytics session end: " + trackingId);
	}

	public static void OpenAffiliate(string url) {
		Application.OpenURL(url);
	}
}
