/*
 * Interstitial example scene. A Show button asks the SDK to display an interstitial, each
 * interstitial callback writes its event to the native log and a toast, and Escape returns to the
 * menu scene. Handlers are attached in OnEnable and removed in OnDisable, so only an enabled scene
 * reacts.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class InterstitialScene : MonoBehaviour
{
	GUIStyle buttonStyle;
	GUIStyle labelStyle;

	void Start()
	{

	}

	public void OnGUI()
	{
		// Rebuilt on each call, since the styles copy GUI.skin, which is only readable inside
		// OnGUI.
		CreateStyles();

		// Title.
		GUI.Label(new Rect(40, 40, Screen.width - 80, 80), "Interstitial", labelStyle);

		// Show.
		if(GUI.Button(new Rect(40, 180, Screen.width - 80, 120), "Show", buttonStyle))
		{
			// Interstitial.Init is not called in this scene; it runs in AdinCubeExample.Start, the
			// menu that loads this scene.
			AdinCube.Interstitial.Show();
		}
	}

	void OnEnable()
	{
		AdinCubeInterstitialEventManager.OnAdCached += OnAdCached;
		AdinCubeInterstitialEventManager.OnAdShown += OnAdShown;
		AdinCubeInterstitialEventManager.OnError += OnError;
		AdinCubeInterstitialEventManager.OnAdClicked += OnAdClicked;
		AdinCubeInterstitialEventManager.OnAdHidden += OnAdHidden;
	}

	void OnDisable()
	{
		// Removing every handler added in OnEnable keeps the static events from reaching this
		// object after the scene unloads.
		AdinCubeInterstitialEventManager.OnAdCached -= OnAdCached;
		AdinCubeInterstitialEventManager.OnAdShown -= OnAdShown;
		AdinCubeInterstitialEventManager.OnError -= OnError;
		AdinCubeInterstitialEventManager.OnAdClicked -= OnAdClicked;
		AdinCubeInterstitialEventManager.OnAdHidden -= OnAdHidden;
	}

	void OnAdCached()
	{
		AdinCube.NativeLog("OnAdCached");
		AdinCube.NativeToast("OnAdCached");
	}

	void OnAdShown()
	{
		AdinCube.NativeLog("OnAdShown");
		AdinCube.NativeToast("OnAdShown");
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
