/*
 * Rewarded video example scene with separate Fetch and Show buttons. showEnabled gates Show: it is
 * false at Start, set true by OnAdFetched and false again by OnAdShown, so Show can only be
 * pressed while a fetched ad waits. Each rewarded callback logs and toasts its event, and
 * OnFetchError leaves showEnabled unchanged.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class RewardedScene : MonoBehaviour
{
	GUIStyle buttonStyle;
	GUIStyle labelStyle;
	bool showEnabled;

	void Start()
	{
		showEnabled = false;
	}

	public void OnGUI()
	{
		CreateStyles();

		// Title.
		GUI.Label(new Rect(40, 40, Screen.width - 80, 80), "Rewarded video", labelStyle);

		// Fetch.
		if(GUI.Button(new Rect(40, 180, Screen.width - 80, 120), "Fetch", buttonStyle))
		{
			// Nothing here blocks repeated presses, so each press sends another fetch request.
			AdinCube.Rewarded.Fetch();
		}

		// Show.
		GUI.enabled = showEnabled;
		// GUI.enabled is global GUI state, so after this button it is set back to true; otherwise
		// every later control would stay greyed out.
		if(GUI.Button(new Rect(40, 340, Screen.width - 80, 120), "Show", buttonStyle))
		{
			AdinCube.Rewarded.Show();
		}

		// Reset.
		GUI.enabled = true;
	}

	void OnEnable()
	{
		AdinCubeRewardedEventManager.OnAdCompleted += OnAdCompleted;
		AdinCubeRewardedEventManager.OnAdFetched += OnAdFetched;
		AdinCubeRewardedEventManager.OnFetchError += OnFetchError;
		AdinCubeRewardedEventManager.OnAdShown += OnAdShown;
		AdinCubeRewardedEventManager.OnError += OnError;
		AdinCubeRewardedEventManager.OnAdClicked += OnAdClicked;
		AdinCubeRewardedEventManager.OnAdHidden += OnAdHidden;
	}

	void OnDisable()
	{
		AdinCubeRewardedEventManager.OnAdCompleted -= OnAdCompleted;
		AdinCubeRewardedEventManager.OnAdFetched -= OnAdFetched;
		AdinCubeRewardedEventManager.OnFetchError -= OnFetchError;
		AdinCubeRewardedEventManager.OnAdShown -= OnAdShown;
		AdinCubeRewardedEventManager.OnError -= OnError;
		AdinCubeRewardedEventManager.OnAdClicked -= OnAdClicked;
		AdinCubeRewardedEventManager.OnAdHidden -= OnAdHidden;
	}

	/// <summary>
	/// Public, unlike the other handlers, but like them it only logs and toasts and grants nothing
	/// here.
	/// </summary>
	public void OnAdCompleted()
	{
		AdinCube.NativeLog("OnAdCompleted");
		AdinCube.NativeToast("OnAdCompleted");
	}

	void OnAdFetched()
	{
		AdinCube.NativeLog("OnAdFetched");
		AdinCube.NativeToast("OnAdFetched");
		// Show becomes pressable on the next OnGUI pass.
		showEnabled = true;
	}

	void OnFetchError(string errorCode)
	{
		AdinCube.NativeLog("OnFetchError: " + errorCode);
		AdinCube.NativeToast("OnFetchError: " + errorCode);
	}

	void OnAdShown()
	{
		AdinCube.NativeLog("OnAdShown");
		AdinCube.NativeToast("OnAdShown");
		// Disabled again after display, so the ad cannot be shown twice without another Fetch.
		showEnabled = false;
	}

	void OnError(string errorCode)
	{
		AdinCube.NativeLog("OnError: " + errorCode);
		AdinCube.NativeToast("OnError: " + errorCode);
	}

	void OnAdClicked()
	{
		AdinCube.NativeLog("OnAdClicked");
		AdinCube.NativeToast("OnAdClicked");
	}

	void OnAdHidden()
	{
		AdinCube.NativeLog("OnAdHidden");
		AdinCube.NativeToast("OnAdHidden");
	}

	void Update()
	{
		// On Android, "escape" is the back button.
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			SceneManager.LoadScene("AdinCubeExample");
		}
	}

	public void CreateStyles()
	{
		// Button.
		buttonStyle = new GUIStyle(GUI.skin.button);
		buttonStyle.fontSize = 50;

		// Label.
		labelStyle = new GUIStyle(GUI.skin.label);
		labelStyle.fontSize = 50;
		labelStyle.normal.textColor = Color.black;
	}
}
