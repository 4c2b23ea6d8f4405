// Stand-in for the AdinCube ads SDK (AdinCubeRewardedEventManager): the rewarded-video events AdinCube.Rewarded raises.
using System;

public static class AdinCubeRewardedEventManager {
	public static Action OnAdFetched;
	public static Action<string> OnFetchError;
	public static Action OnAdShown;
	public static Action OnAdClicked;
	public static Action OnAdCompleted;
	public static Action OnAdHidden;
	public static Action<string> OnError;
}
