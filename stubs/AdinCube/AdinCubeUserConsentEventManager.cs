// Stand-in for the AdinCube ads SDK (AdinCubeUserConsentEventManager): the consent events AdinCube.UserConsent raises.
using System;

public static class AdinCubeUserConsentEventManager {
	public static Action OnAccepted;
	public static Action OnDeclined;
	public static Action<string> OnError;
}
