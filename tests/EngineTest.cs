using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts on a fresh prefs file and a reset engine, with the game's statics it touches
/// cleared; the file goes when the test ends.
/// </summary>
public abstract class EngineTest : IDisposable {
	readonly string prefsFile = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N") + ".txt");

	protected EngineTest() {
		EngineHost.prefsPath = prefsFile;
		EngineHost.Reset();
		VoRemember.onlyLocalSave = false;
		Scoreboard.clearDate = default(DateTime);
		Threes.curScore = null;
		Threes.finishTime = default(DateTime);
		Stats.numGames = 0;
		Stats.maxScore = 0;
		Stats.scores = new List<int>();
		Stats.ranks = new List<int>();
		Stats.rankFound = new bool[13];
		Stats.alreadyLoaded = false;
		// The ad SDK's events are static: handlers of ad objects from earlier tests (gone without OnDisable) are dropped.
		AdinCubeRewardedEventManager.OnAdFetched = null;
		AdinCubeRewardedEventManager.OnFetchError = null;
		AdinCubeRewardedEventManager.OnAdShown = null;
		AdinCubeRewardedEventManager.OnAdCompleted = null;
		AdinCubeRewardedEventManager.OnAdHidden = null;
		AdinCubeRewardedEventManager.OnError = null;
		AdinCubeUserConsentEventManager.OnAccepted = null;
		AdinCubeInterstitialEventManager.OnAdShown = null;
		AdinCubeBannerEventManager.OnAdShown = null;
	}

	// What a quit and a new start do to saved values: the prefs are written, then read again from the file.
	protected static void Restart() {
		VoRemember.Flush();
		EngineHost.Reset();
	}

	// A voice file whose samples swing wide, so a mouth following it opens all the way.
	protected static AudioClip LoudClip() {
		byte[] wav = File.ReadAllBytes(Path.Combine(EngineHost.resourcesRoot, "Voices", "0024_greeting_1.wav"));
		for (int i = 44; i < wav.Length; i++) {
			wav[i] = (byte)(i % 2 == 0 ? 28 : 228);
		}
		return AudioClip.FromWav("loud", wav);
	}

	public void Dispose() {
		File.Delete(prefsFile);
	}
}
