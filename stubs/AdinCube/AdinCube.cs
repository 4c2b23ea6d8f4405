// Stand-in for the AdinCube ads SDK (AdinCube): ads load and show at once and raise their events; consent is accepted.
using System;
using UnityEngine;

public static class AdinCube {
	public static void SetAndroidAppKey(string appKey) {
		Debug.Log("AdinCube: Android app key " + appKey);
	}

	public static void SetIOSAppKey(string appKey) {
		Debug.Log("AdinCube: iOS app key " + appKey);
	}

	public static void NativeLog(string message) {
		Debug.Log("AdinCube: " + message);
	}

	public static void NativeToast(string message) {
		Debug.Log("AdinCube toast: " + message);
	}

	static void Raise(Action handler) {
		if (handler != null) handler();
	}

	static void Raise(Action<string> handler, string errorCode) {
		if (handler != null) handler(errorCode);
	}

	public static class UserConsent {
		public static void Ask() {
			Raise(AdinCubeUserConsentEventManager.OnAccepted);
		}
	}

	public static class Interstitial {
		public static void Init() {
			Raise(AdinCubeInterstitialEventManager.OnAdCached);
		}

		public static void Show() {
			Raise(AdinCubeInterstitialEventManager.OnAdShown);
			Raise(AdinCubeInterstitialEventManager.OnAdHidden);
		}
	}

	public static class Rewarded {
		static bool fetched;

		/// <summary>
		/// Here a fetch succeeds at once and raises OnAdFetched before returning, whereas the real
		/// SDK requests the ad over the network and raises its events later.
		/// </summary>
		public static void Fetch() {
			fetched = true;
			Raise(AdinCubeRewardedEventManager.OnAdFetched);
		}

		public static void Show() {
			if (!fetched) {
				Raise(AdinCubeRewardedEventManager.OnError, "no ad");
				return;
			}
			// The ad is used up before the events, so a Fetch from a handler gets a new one.
			fetched = false;
			Raise(AdinCubeRewardedEventManager.OnAdShown);
			Raise(AdinCubeRewardedEventManager.OnAdCompleted);
			Raise(AdinCubeRewardedEventManager.OnAdHidden);
		}
	}

	public static class Banner {
		public enum Size { DYNAMIC }
		public enum Position { BOTTOM }

		static bool shown;

		/// <summary>
		/// The banner is reported loaded and shown within this call, while the real SDK raises
		/// these events only after the ad has loaded.
		/// </summary>
		public static void Show(Size size, Position position) {
			shown = true;
			Raise(AdinCubeBannerEventManager.OnAdLoaded);
			Raise(AdinCubeBannerEventManager.OnAdShown);
		}

		public static void Hide() {
			shown = false;
		}

		public static int GetHeight() {
			return shown ? 100 : 0;
		}
	}
}
