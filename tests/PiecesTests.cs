/*
 * Checks single game parts built by hand on the engine host: the ClearData scene, the frame-rate
 * limiter, menus whose button opens an outside address, the card art chooser and the head-tracking
 * indicator settings. Each test creates only the objects and fields its part reads, runs frames
 * where needed, and asserts on the part's fields or on what the console log recorded.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class PiecesTests : EngineTest {
	[Fact]
	public void ClearDataSceneErasesSavedData() {
		VoRemember.Int("Best", 5);
		// Flush puts the key in storage before ClearData runs; after one frame and Restart,
		// PlayerPrefs no longer has it.
		VoRemember.Flush();
		DebugScene.Register();
		SceneManager.LoadScene("ClearData");
		EngineHost.Frame();
		Restart();
		Assert.False(PlayerPrefs.HasKey("Best"));
	}

	[Fact]
	public void FpsLimiterFollowsTargetFrameRate() {
		// targetFrameRate is global, so the old value is put back in finally even when the
		// assertion fails, leaving other tests unaffected.
		int old = Application.targetFrameRate;
		Application.targetFrameRate = 30;
		try {
			FpsLimiter limiter = FpsLimiter.I;
			EngineHost.Frame();
			// One frame is enough for goalFps to take the target rate.
			Assert.Equal(30, limiter.goalFps);
		}
		finally {
			Application.targetFrameRate = old;
		}
	}

	[Theory]
	[InlineData(typeof(SoundtrackMenu), "Soundtrack", "OpenURL: http://music.soundtrack-artist.example/album/threes-ost")]
	[InlineData(typeof(PuzzlejuiceMenu), "Puzzlejuice", "OpenURL: https://geo.itunes.apple.com/us/app/puzzlejuice/id457273926?at=AFFILIATE_TOKEN")]
	public void LinkMenuButtonOpensItsAddress(System.Type menuType, string buttonName, string opened) {
		// The menu object gets its menu component by type, and the button becomes its child under
		// the InlineData name, the same name the analytics line reports.
		GameObject menu = new GameObject(menuType.Name, menuType);
		GameObject buttonObject = new GameObject(buttonName);
		buttonObject.transform.parent = menu.transform;
		SimpleButton button = buttonObject.AddComponent<SimpleButton>();
		// Its own touch handling needs the game scene; the press is what it leaves after a tap.
		button.touchable = false;
		using (ConsoleLog log = new ConsoleLog()) {
			// A frame with the button unselected must open nothing; after selected is set, one
			// more frame logs OpenURL with the menu's address and a Departure event naming the
			// button.
			EngineHost.Frame();
			Assert.DoesNotContain("OpenURL", log.Text);
			button.selected = true;
			EngineHost.Frame();
			Assert.Contains(opened, log.Text);
			Assert.Contains("Analytics event: Departure / " + buttonName, log.Text);
		}
	}

	[Fact]
	public void ArtTileChoosesArtBySlotAndGold() {
		ArtTile tile = new GameObject("ArtTile").AddComponent<ArtTile>();
		tile.quad = new GameObject("Quad", typeof(MeshRenderer)).GetComponent<Renderer>();
		tile.topQuad = new GameObject("Top", typeof(MeshRenderer)).GetComponent<Renderer>();
		tile.oneArt = new Material("one");
		tile.twoArt = new Material("two");
		tile.threeArt = Materials("three");
		tile.threeTopArt = new[] { null, new Material("top6"), new Material("top12") };
		tile.threeGoldArt = Materials("gold");
		tile.threeTopGoldArt = new[] { null, new Material("topGold6"), new Material("topGold12") };

		// A plain 1 uses oneArt with no top quad.
		tile.SetSlot(new Slot(Vector2.zero) { value = 1, type = SlotType.NUMBER });
		Assert.Same(tile.oneArt, tile.quad.sharedMaterial);
		Assert.False(tile.topQuad.enabled);

		// The art index follows the card: 3 is 0, 6 is 1, 12 is 2, and the top quad turns on with
		// the same index.
		tile.SetSlot(new Slot(Vector2.zero) { value = 6, type = SlotType.NUMBER });
		Assert.Same(tile.threeArt[1], tile.quad.sharedMaterial);
		Assert.Same(tile.threeTopArt[1], tile.topQuad.sharedMaterial);
		Assert.True(tile.topQuad.enabled);

		tile.MakeGold(true);
		Assert.Same(tile.threeGoldArt[1], tile.quad.sharedMaterial);
		Assert.Same(tile.threeTopGoldArt[1], tile.topQuad.sharedMaterial);

		// Ranks past the last art use the last; the gold state carries over to the new art.
		tile.SetSlot(new Slot(Vector2.zero) { value = 768, type = SlotType.NUMBER });
		Assert.Same(tile.threeGoldArt[2], tile.quad.sharedMaterial);

		// A rigged value without a slot; a stone keeps the art it had.
		tile.SetSlot(null, 3);
		Assert.Same(tile.threeGoldArt[0], tile.quad.sharedMaterial);
		// Index 0 of both top arrays is null, and a 3 expects the top quad off.
		Assert.False(tile.topQuad.enabled);
		tile.SetSlot(new Slot(Vector2.zero) { value = 2, type = SlotType.STONE });
		Assert.Same(tile.threeGoldArt[0], tile.quad.sharedMaterial);
	}

	/// <summary>
	/// Three materials per set, one each for 3, 6 and 12, named so a failure shows which was
	/// chosen.
	/// </summary>
	static Material[] Materials(string name) {
		return new[] { new Material(name + "3"), new Material(name + "6"), new Material(name + "12") };
	}

	[Fact]
	public void HeadTrackingIndicatorBoundsAndCommitTimer() {
		GameObject board = new GameObject("Board");
		board.transform.position = new Vector3(1, 0, 0);
		BoxCollider box = new GameObject("HeadBox").AddComponent<BoxCollider>();
		box.transform.position = new Vector3(3, 0, 0);
		box.transform.parent = board.transform;
		box.center = new Vector3(1, 2, 0);
		LetterSpacer label = new GameObject("CommitLabel").AddComponent<LetterSpacer>();
		AmazonHeadTrackingSettings settings = new AmazonHeadTrackingSettings {
			indicatorPrefab = EngineHost.CreateAsset("Indicator"),
			headTrackingBoundingBox = box,
			commitLabel = label,
			previewBounds = new Vector2(0.5f, 0.5f),
			commitBounds = new Vector2(1f, 1f),
			commitWaitTime = 1f,
		};

		settings.ShowIndicator();
		GameObject indicator = board.transform.GetChild(1).gameObject;
		Assert.True(indicator.activeSelf);
		// ShowIndicator adds the indicator as the board's second child, after the box, at the
		// box's world position plus its center: (3, 0, 0) + (1, 2, 0) = (4, 2, 0).
		Assert.Equal(new Vector3(4, 2, 0), indicator.transform.position);
		settings.HideIndicator();
		Assert.False(indicator.activeSelf);

		// Either axis past the bound counts, whatever its sign: for preview, 0.4 and -0.4 stay
		// inside 0.5 but -0.6 is past; for commit, 0.9 stays inside 1 and 1.1 is past.
		Assert.False(settings.ShouldShowPreview(new Vector3(0.4f, -0.4f, 0)));
		Assert.True(settings.ShouldShowPreview(new Vector3(0, -0.6f, 0)));
		Assert.False(settings.ShouldShowCommit(new Vector3(0.9f, 0, 0)));
		Assert.True(settings.ShouldShowCommit(new Vector3(1.1f, 0, 0)));

		settings.ResetCommitTimer();
		// The label shows the time left in N2 form, built here the same way so the culture
		// matches.
		Assert.Equal(1f.ToString("N2"), label.text);
		Assert.False(settings.StepCommitTimer(0.5f));
		Assert.Equal(0.5f.ToString("N2"), label.text);
		// 0.5 plus 0.6 passes the one-second wait, so the step reports true and stays true on
		// later steps, while the label stops at zero instead of going negative.
		Assert.True(settings.StepCommitTimer(0.6f));
		Assert.True(settings.StepCommitTimer(0.1f));
		Assert.Equal(0f.ToString("N2"), label.text);
	}
}
