// Stand-in for the AdinCube ads SDK (AdinCubeInterstitialEventManager): the interstitial events AdinCube.Interstitial raises.
using System;

public static class AdinCubeInterstitialEventManager {
	public static Action OnAdCached;
	public static Action OnAdShown;
	public static Action OnAdClicked;
	public static Action OnAdHidden;
	public static Action<string> OnError;
}
