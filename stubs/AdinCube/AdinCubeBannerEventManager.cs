// Stand-in for the AdinCube ads SDK (AdinCubeBannerEventManager): the banner events AdinCube.Banner raises.
using System;

public static class AdinCubeBannerEventManager {
	public static Action OnAdLoaded;
	public static Action OnAdShown;
	public static Action OnAdClicked;
	public static Action<string> OnError;
}
