/*
 * Keeps one rewarded video ad ready in the free build and shows it on request. Start subscribes to
 * the ad events and starts a five-second online poll that fetches when the device comes online.
 * Fetch and ad errors clear both flags, so the next online poll fetches again. Hiding an ad
 * restores input and music and fetches the next one.
 */
using UnityEngine;
using System.Collections;

public class AdMan : VoSingleton<AdMan>
{
	/// <summary>
	/// Starts as an empty lambda, so OnAdCompleted can invoke it when nothing has subscribed.
	/// </summary>
	public static event System.Action AdDisplayed = () => {};

	bool adCached;
	bool initialized;
	bool savedMusicState = true;

	void Start()
	{
		// Outside the free build nothing subscribes and no poll runs, so adCached stays false and
		// TryShowAd only asks for consent.
		if (!FreeLogic.IsFree())
		{
			return;
		}

		AdinCube.SetAndroidAppKey("YOUR_ANDROID_APP_KEY");
		AdinCube.SetIOSAppKey("YOUR_IOS_APP_KEY");

		AdinCubeRewardedEventManager.OnAdFetched += OnAdFetched;
		AdinCubeRewardedEventManager.OnFetchError += OnFetchError;
		AdinCubeRewardedEventManager.OnAdShown += OnAdShown;
		AdinCubeRewardedEventManager.OnAdCompleted += OnAdCompleted;
		AdinCubeRewardedEventManager.OnAdHidden += OnAdHidden;
		AdinCubeRewardedEventManager.OnError += OnAdError;

		StartCoroutine(CheckInitDeinitLoop());
	}

	public bool HasAds()
	{
		return adCached;
	}

	public void TryShowAd()
	{
		AdinCube.UserConsent.Ask();
		if (adCached)
		{
			Debug.Log("Adman: Showing a Heyzap ad...");
			AdinCube.Rewarded.Show();
		}
	}

	IEnumerator CheckInitDeinitLoop()
	{
		while (true)
		{
			CheckInitDeinit();
			yield return new WaitForSeconds(5f);
		}
	}

	void CheckInitDeinit()
	{
		if (FreeLogic.IsOnline() && !initialized)
		{
			initialized = true;
			Debug.Log("Adman: Initialized while online.");
			if (!adCached)
			{
				AdinCube.Rewarded.Fetch();
			}
		}
		else if (!FreeLogic.IsOnline() && initialized)
		{
			initialized = false;
			Debug.Log("Adman: Deinitialized because not online.");
		}
	}

	void OnAdFetched()
	{
		Debug.Log("Ad Event: OnAdFetched");
		adCached = true;
	}

	void OnFetchError(string errorCode)
	{
		Debug.Log(string.Format("Ad Event: OnFetchError [{0}]", errorCode));
		adCached = false;
		initialized = false;
	}

	void OnAdShown()
	{
		Debug.Log("Ad Event: OnAdShown");
		VoInput.disabled = true;
		// Saved before muting, so OnAdHidden restores the player's own music setting.
		savedMusicState = VoMusic.GetState();
		VoMusic.SetState(false);
	}

	void OnAdHidden()
	{
		Debug.Log("Ad Event: OnAdHidden");
		VoInput.disabled = false;
		VoMusic.SetState(savedMusicState);
		adCached = false;
		AdinCube.Rewarded.Fetch();
	}

	void OnAdCompleted()
	{
		Debug.Log("Ad Event: OnAdCompleted");
		AdDisplayed();
	}

	void OnAdError(string errorCode)
	{
		Debug.Log(string.Format("Ad Event: OnAdError [{0}]", errorCode));
		adCached = false;
		initialized = false;
	}
}
