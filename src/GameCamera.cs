using UnityEngine;
using System.Collections;

/// <summary>
/// The main camera. It starts on the intro and moves in to the game view, centred on the board
/// origin; the sizes below are those of the visible world area.
/// </summary>
public class GameCamera : VoSingleton<GameCamera> {
	public static bool moving = false;
	
	/// <summary>
	/// Input, off during the intro, comes back on when the camera arrives.
	/// </summary>
	public void StartGame(float moveTime) {
		StartCoroutine(MoveIn(moveTime));
	}
	
	private IEnumerator MoveIn(float moveTime) {
		moving = true;
		Vector3 startPos = transform.position;
		Vector3 endPos = new Vector3(0f, 0f, startPos.z);
		float t = 0f;
		while (t < moveTime) {
			t += Time.deltaTime;
			transform.position = Vector3.Lerp(startPos, endPos, VoHelp.Smooth(Mathf.Clamp01(t / moveTime)));
			yield return null;
		}
		transform.position = endPos;
		moving = false;
		VoInput.disabled = false;
	}
	
	public static float GetHeight() {
		return Camera.main.orthographicSize * 2f;
	}
	
	public static float GetWidth() {
		return GetHeight() * Screen.width / Screen.height;
	}
	
	/// <summary>
	/// Half a screen past the edge in direction id 1 up, 2 left, 3 down, 4 right, so a panel of
	/// screen size placed there is hidden. Any other id gives the centre.
	/// </summary>
	public static Vector3 GetOffscreenPosition(int dirId) {
		switch (dirId) {
			case 1: return Vector3.up * GetHeight();
			case 2: return -Vector3.right * GetWidth();
			case 3: return -Vector3.up * GetHeight();
			case 4: return Vector3.right * GetWidth();
		}
		return Vector3.zero;
	}
	
	public static ScreenOrientation GetOrientation() {
		return Screen.orientation;
	}
	
	/// <summary>
	/// Notched phones are taller than 2.1 screen widths.
	/// </summary>
	public static bool IsIPhoneX() {
		return (float)Screen.height / Screen.width > 2.1f;
	}
}
