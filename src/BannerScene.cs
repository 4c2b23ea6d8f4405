/*
 * Banner example scene. Start requests a dynamic-size banner at the bottom, and the banner
 * callbacks log and toast each event and update the status text. OnGUI draws the title, the status
 * and a Back button lifted by the banner's height. Back or Escape loads the menu scene, and
 * OnDisable hides the banner and removes the handlers.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class BannerScene : MonoBehaviour
{
	GUIStyle labelStyle;
	GUIStyle smallLabelStyle;
	string text = "Currently loading banner...";
	/// <summary>
	/// Zero until OnAdShown stores the banner's height, so Back sits at the bottom first and moves
	/// up once the banner is shown.
	/// </summary>
	int bannerHeight;

	void Start()
	{
		AdinCube.Banner.Show(AdinCube.Banner.Size.DYNAMIC, AdinCube.Banner.Position.BOTTOM);
	}

	public void OnGUI()
	{
		CreateStyles();

		// Title.
		GUI.Label(new Rect(40, 40, Screen.width - 80, 80), "Banner", labelStyle);
		GUI.Label(new Rect(40, 180, Screen.width - 80, 80), text, smallLabelStyle);

		// Back.
		if(GUI.Button(new Rect(40, Screen.height - 80 - bannerHeight, Screen.width - 80, 120), "Back", labelStyle))
		{
			// The button's y is Screen.height - 80 - bannerHeight: on a 1920-pixel screen with a
			// 150-high banner, 1920 - 80 - 150 = 1690.
			SceneManager.LoadScene("AdinCubeExample");
		}
	}

	void Update()
	{
		// On Android, "escape" is the back button.
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			SceneManager.LoadScene("AdinCubeExample");
		}
	}

	void OnEnable()
	{
		AdinCubeBannerEventManager.OnAdLoaded += OnAdLoaded;
		AdinCubeBannerEventManager.OnAdShown += OnAdShown;
		AdinCubeBannerEventManager.OnError += OnError;
		AdinCubeBannerEventManager.OnAdClicked += OnAdClicked;
	}

	void OnDisable()
	{
		// Hidden before the handlers are removed, so the banner does not outlive this scene.
		AdinCube.Banner.Hide();

		AdinCubeBannerEventManager.OnAdLoaded -= OnAdLoaded;
		AdinCubeBannerEventManager.OnAdShown -= OnAdShown;
		AdinCubeBannerEventManager.OnError -= OnError;
		AdinCubeBannerEventManager.OnAdClicked -= OnAdClicked;
	}

	void OnAdLoaded()
	{
		text = "Banner Loaded.";
		AdinCube.NativeLog("OnAdLoaded");
		AdinCube.NativeToast("OnAdLoaded");
	}

	void OnAdShown()
	{
		text = "Banner displayed.";
		AdinCube.NativeLog("OnAdShown");
		AdinCube.NativeToast("OnAdShown");
		// Read once the banner is shown; the next OnGUI pass uses it to place the Back button.
		bannerHeight = AdinCube.Banner.GetHeight();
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

	public void CreateStyles()
	{
		// Label.
		labelStyle = new GUIStyle(GUI.skin.label);
		labelStyle.fontSize = 50;
		labelStyle.normal.textColor = Color.black;

		// Small label.
		smallLabelStyle = new GUIStyle(GUI.skin.label);
		smallLabelStyle.fontSize = 40;
		smallLabelStyle.normal.textColor = Color.black;
	}
}
