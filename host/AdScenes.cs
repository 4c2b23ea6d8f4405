using UnityEngine;

/// <summary>
/// The ad SDK's example screens, one scene each: the main camera with the screen's script on it.
/// </summary>
public static class AdScenes {
	public static void Register() {
		EngineHost.RegisterScene("AdinCubeExample", () => Build(typeof(AdinCubeExample)));
		EngineHost.RegisterScene("InterstitialScene", () => Build(typeof(InterstitialScene)));
		EngineHost.RegisterScene("BannerScene", () => Build(typeof(BannerScene)));
		EngineHost.RegisterScene("RewardedScene", () => Build(typeof(RewardedScene)));
	}

	static void Build(System.Type screen) {
		GameObject camera = new GameObject("Main Camera", typeof(Camera), screen);
		camera.tag = "MainCamera";
	}
}
