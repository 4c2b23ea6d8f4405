using System;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

/// <summary>
/// The small pieces where the host's scenes hold them, run through the started game.
/// </summary>
public class ScenePiecesTests : EngineTest {
	// A returning player: the tutorial is done, so the intro ends on the main menu.
	static string StartGame(bool debug = false) {
		VoRemember.Bool("CompletedTutorial", true);
		Restart();
		Boot.StartGame(debug);
		return Session.Run("wait 6");
	}

	[Fact]
	public void SpinnerTurnsWhileLoadingAndDiesWhenLoadingEnds() {
		Boot.StartGame(false);
		Spinner spinner = FirstScene.I.spinner;
		float angle = spinner.transform.rotation.z;
		int turns = 0;
		for (int i = 0; i < 600 && spinner.sprite.color.a >= 1f; i++) {
			EngineHost.Frame();
			if (spinner.transform.rotation.z != angle) {
				angle = spinner.transform.rotation.z;
				turns++;
			}
		}
		// It fades from the frame the game scene is in and its first screen is up.
		Assert.True(spinner.sprite.color.a < 1f);
		Assert.True(turns > 10);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<FaceLayout>());
		Assert.True(VoSingleton<Tutorial>.I != null && Tutorial.IsActive());
		// The fade runs on unscaled time, so a paused game does not keep it.
		Time.timeScale = 0f;
		EngineHost.Seconds(0.35f);
		Assert.True(spinner == null);
	}

	[Fact]
	public void TriangulousFliesOnceTheBestRankReachesTwelve() {
		StartGame();
		Triangulous triangulous = Threes.I.triangulous;
		Assert.False(triangulous.gameObject.activeSelf);

		// Counted games saved as the name plaque saves them; the best score's card counts.
		Threes.curScore = new Score { score = 500, rank = 11, values = new int[16] };
		Threes.SaveScore();
		Assert.False(triangulous.gameObject.activeSelf);
		Threes.curScore = new Score { score = 900, rank = 12, values = new int[16] };
		Threes.SaveScore();
		Assert.True(triangulous.gameObject.activeSelf);

		// It waits 3 to 10 s on a wall point past the view's edge, then flies 1.5 to 4 s to another.
		Vector3 wall = triangulous.transform.position;
		Assert.True(Mathf.Abs(wall.x) > GameCamera.GetWidth() * 0.5f || Mathf.Abs(wall.y) > GameCamera.GetHeight() * 0.5f);
		EngineHost.Seconds(14f);
		Assert.NotEqual(wall, triangulous.transform.position);
		Assert.Equal(-300f, triangulous.transform.position.z);

		// The next start finds the record and sends it out again.
		StartGame();
		Assert.True(Threes.I.triangulous.gameObject.activeSelf);
	}

	[Fact]
	public void TopBarTallScreenOffsetAndStatusBarOnResume() {
		StartGame();
		try {
			using (ConsoleLog log = new ConsoleLog()) {
				Session.Run("press Play");
				Transform bar = Threes.I.ui.midMenu.bar;
				float tall = 50f * Mathf.Clamp01((Camera.main.orthographicSize - 480f) / 89f);
				Assert.Equal(PiecesScene.kTopBarY + tall, bar.localPosition.y, 3);
				Assert.Contains("MidGameTopBar: Calc False ~ " + tall, log.Text);

				EngineHost.Pause(true);
				EngineHost.Pause(false);
				Assert.Contains("AndroidHelper: status bar hidden", log.Text);

				// A notched screen: the bar recalculates on the change; the status bar is always on.
				EngineHost.SetScreen(1125, 2436, 458);
				EngineHost.Frame();
				Assert.Equal(PiecesScene.kTopBarY + tall + PiecesScene.kNotchOffset, bar.localPosition.y, 3);
				EngineHost.Pause(true);
				EngineHost.Pause(false);
				Assert.Contains("AndroidHelper: status bar shown", log.Text);
			}
		}
		finally {
			EngineHost.SetScreen(640, 1136, 326);
		}
	}

	[Fact]
	public void DebugBuildShowsDiagnosticsInTheStartedGame() {
		try {
			using (ConsoleLog log = new ConsoleLog()) {
				string screen = StartGame(true);
				Assert.Contains("gui buttons: FPS | Device | Textures | Meshes | Audio", screen);
				Assert.Contains("text: 60.00", screen);
				Assert.Contains("text: " + VoRemember.kCurrentVersion, screen);
				// The cheats panel's first button, at the screen's right quarter.
				Assert.Contains("gui labels: 60.00 FPS", Session.Run("tap 500 15"));
				Assert.True(log.Count("Overall memory usage: ") >= 2);
				// In a debug build the creature flies without the record.
				Assert.True(Threes.I.triangulous.gameObject.activeSelf);
			}
		}
		finally {
			EngineHost.isDebugBuild = false;
		}
	}

	// No scene of this version holds these two: they run over the main menu of the started game,
	// woken and updated as the engine would.
	[Fact]
	public void SliderFollowsTheFingerAndReplaceButtonTakesTheAndroidArt() {
		StartGame();
		GameObject go = new GameObject("Slider");
		go.transform.position = new Vector3(-100f, -300f, -10f);
		SimpleSlider slider = go.AddComponent<SimpleSlider>();
		// Off the board the touch must start and stay on the button, so its rect spans the track.
		slider.touchRect = new Rect(0f, 0f, 400f, 80f);
		slider.endX = 60f;

		// Slow drags: a fast one would be a flick, which no button takes.
		Vector3 grab = go.transform.position;
		EngineHost.TouchDown(Screen(grab));
		EngineHost.Frame();
		Drag(grab, 200f);
		Assert.Equal(60f, go.transform.localPosition.x, 3);
		Assert.Equal(-300f, go.transform.localPosition.y, 3);
		Drag(grab + Vector3.right * 200f, -120f);
		Assert.Equal(-20f, go.transform.localPosition.x, 3);
		Assert.Equal(0.5f, slider.percentage, 3);
		Assert.True(slider.sliding);
		EngineHost.TouchUp(Screen(grab + Vector3.right * 80f));
		EngineHost.Frames(2);
		Assert.True(slider.doneSliding);
		EngineHost.Frame();
		Assert.False(slider.doneSliding);

		Assert.Equal("threes_buttonDown", ReplacedButton(new ButtonData { upTexture = "threes_buttonDown", downTexture = "threes_buttonUp" }).sprite.GetTextureName());
		// Without both textures the Android data is not usable: the default stays.
		Assert.Equal("threes_buttonSmallUp", ReplacedButton(new ButtonData { upTexture = "threes_buttonDown" }).sprite.GetTextureName());
	}

	static void Drag(Vector3 from, float dx) {
		for (int i = 1; i <= Mathf.Abs(dx) / 4f; i++) {
			EngineHost.TouchMove(Screen(from + Vector3.right * Mathf.Sign(dx) * 4f * i));
			EngineHost.Frame();
		}
	}

	static Vector2 Screen(Vector3 world) {
		return Camera.main.WorldToScreenPoint(world);
	}

	static SimpleButton ReplacedButton(ButtonData android) {
		GameObject go = new GameObject("Button");
		go.SetActive(false);
		Build.Sprite(go.AddComponent<TwoDeeSprite>(), "threes_buttonUp");
		SimpleButton button = go.AddComponent<SimpleButton>();
		ReplaceButton replace = go.AddComponent<ReplaceButton>();
		replace.defaultButton = new ButtonData { upTexture = "threes_buttonSmallUp", downTexture = "threes_buttonSmallDown" };
		replace.iOSButton = new ButtonData { upTexture = "threes_pre_1", downTexture = "threes_pre_2" };
		replace.androidButton = android;
		go.SetActive(true);
		return button;
	}
}
