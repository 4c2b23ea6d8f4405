/*
 * Menu scene for the ad examples. Start sets the app keys, asks for user consent and initializes
 * interstitials, and the consent callbacks log and toast the result. OnGUI draws one button per ad
 * type, and each button loads that type's scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class AdinCubeExample : MonoBehaviour
{
	GUIStyle buttonStyle;
	GUIStyle labelStyle;

	void Start()
	{
		Screen.fullScreen = false;

		AdinCube.SetAndroidAppKey("TEST_ANDROID_APP_KEY");
		AdinCube.SetIOSAppKey("TEST_IOS_APP_KEY");

		// Consent is asked before Interstitial.Init, and no other scene here calls Init, so
		// InterstitialScene's Show follows this Start.
		AdinCube.UserConsent.Ask();
		AdinCube.Interstitial.Init();
	}

	void OnEnable()
	{
		AdinCubeUserConsentEventManager.OnAccepted += OnAccepted;
		AdinCubeUserConsentEventManager.OnDeclined += OnDeclined;
		AdinCubeUserConsentEventManager.OnError += OnError;
	}

	/// <summary>
	/// Removing the handlers here keeps the static consent events from calling this object after
	/// its scene is unloaded.
	/// </summary>
	void OnDisable()
	{
		AdinCubeUserConsentEventManager.OnAccepted -= OnAccepted;
		AdinCubeUserConsentEventManager.OnDeclined -= OnDeclined;
		AdinCubeUserConsentEventManager.OnError -= OnError;
	}

	void OnAccepted()
	{
		AdinCube.NativeLog("OnAccepted");
		AdinCube.NativeToast("OnAccepted");
	}

	void OnDeclined()
	{
		AdinCube.NativeLog("OnDeclined");
		AdinCube.NativeToast("OnDeclined");
	}

	void OnError(string errorCode)
	{
		AdinCube.NativeLog("OnError: " + errorCode);
		AdinCube.NativeToast("OnError: " + errorCode);
	}

	public void OnGUI()
	{
		// Styles are rebuilt on every OnGUI call because they copy GUI.skin, which can only be
		// read inside OnGUI.
		CreateStyles();

		// Title.
		GUI.Label(new Rect(40, 40, Screen.width - 80, 80), "Select your ad type", labelStyle);

		// Interstitial.
		if(GUI.Button(new Rect(40, 180, Screen.width - 80, 120), "Interstitial", buttonStyle))
		{
			// The three buttons sit at y 180, 340 and 500, each 120 pixels tall with 40-pixel gaps
			// and 40-pixel side margins, and each loads a scene by name.
			SceneManager.LoadScene("InterstitialScene");
		}

		// Banner.
		if(GUI.Button(new Rect(40, 340, Screen.width - 80, 120), "Banner", buttonStyle))
		{
			SceneManager.LoadScene("BannerScene");
		}

		// Rewarded.
		if(GUI.Button(new Rect(40, 500, Screen.width - 80, 120), "Rewarded video", buttonStyle))
		{
			SceneManager.LoadScene("RewardedScene");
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
