using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class AdTests : EngineTest {
	public AdTests() {
		VoInput.disabled = false;
		VoMusic.SetState(true);
	}

	[Fact]
	public void RewardedAdShowsMutedAndFetchesTheNext() {
		int fetches = 0, displayed = 0;
		bool inputOff = false, musicOff = false;
		AdinCubeRewardedEventManager.OnAdFetched += () => fetches++;
		Action onDisplayed = () => {
			displayed++;
			inputOff = VoInput.disabled;
			musicOff = !VoMusic.GetState();
		};
		AdMan.AdDisplayed += onDisplayed;
		try {
			AdMan adMan = new GameObject("AdMan").AddComponent<AdMan>();
			EngineHost.Frame();
			Assert.Equal(1, fetches);
			Assert.True(adMan.HasAds());

			adMan.TryShowAd();
			Assert.Equal(1, displayed);
			Assert.True(inputOff);
			Assert.True(musicOff);
			Assert.False(VoInput.disabled);
			Assert.True(VoMusic.GetState());
			Assert.Equal(2, fetches);
			Assert.True(adMan.HasAds());

			// Still online: the 5 s poll does not fetch again while an ad waits.
			EngineHost.Seconds(6);
			Assert.Equal(2, fetches);
		}
		finally {
			AdMan.AdDisplayed -= onDisplayed;
		}
	}

	[Fact]
	public void ExampleScreens() {
		AdScenes.Register();
		using (ConsoleLog log = new ConsoleLog()) {
			SceneManager.LoadScene("AdinCubeExample");
			EngineHost.Frame();
			Assert.Contains("AdinCube: OnAccepted", log.Text);
			Assert.Contains("Select your ad type", GUI.drawnLabels);
			Assert.Equal(new[] { "Interstitial", "Banner", "Rewarded video" }, GUI.drawnButtons);

			Tap(320, 240);
			Assert.Equal(new[] { "Show" }, GUI.drawnButtons);
			Tap(320, 240);
			Assert.Contains("AdinCube: OnAdShown", log.Text);
			Back();

			Tap(320, 400);
			Assert.Contains("Banner displayed.", GUI.drawnLabels);
			// The banner is 100 px high: Back now spans 956-1076 instead of 1056-1176.
			Tap(320, 980);
			Assert.Contains("Select your ad type", GUI.drawnLabels);

			Tap(320, 560);
			Assert.Equal(new[] { "Fetch", "Show" }, GUI.drawnButtons);
			log.Clear();
			Tap(320, 400);
			Assert.DoesNotContain("OnAdShown", log.Text);
			Tap(320, 240);
			Assert.Contains("AdinCube: OnAdFetched", log.Text);
			Tap(320, 400);
			Assert.Contains("AdinCube: OnAdShown", log.Text);
			Assert.Contains("AdinCube: OnAdCompleted", log.Text);
			Back();
			Assert.Contains("Select your ad type", GUI.drawnLabels);
		}
	}

	// The click is taken in one frame; a scene it loads starts and draws in the next.
	static void Tap(float x, float y) {
		EngineHost.Click(new Vector2(x, y));
		EngineHost.Frames(2);
	}

	static void Back() {
		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.Frames(2);
	}
}
