using UnityEngine;
using Xunit;

public class DiagnosticsTests : EngineTest {
	[Fact]
	public void DebugScenePanelsLabelsAndMemoryLog() {
		EngineHost.isDebugBuild = true;
		try {
			GameObject camera = new GameObject("Main Camera", typeof(Camera), typeof(GameCamera));
			camera.tag = "MainCamera";
			DebugScene.Register();
			using (ConsoleLog log = new ConsoleLog()) {
				Application.LoadLevelAdditive("x4Debug");
				EngineHost.Frame();
				Assert.Equal(new[] { "FPS", "Device", "Textures", "Meshes", "Audio" }, GUI.drawnButtons);
				Assert.Equal(1, log.Count("Overall memory usage: "));
				Assert.Contains("TEXTURE DATA", log.Text);

				// The cheats panel sits at the right quarter of the screen, one 30 px row a button.
				for (int row = 0; row < 5; row++) {
					EngineHost.Click(new Vector2(500, 15 + 30 * row));
					EngineHost.Frame();
				}
				EngineHost.Seconds(0.5f);
				Assert.Contains("60.00 FPS", GUI.drawnLabels);
				Assert.Contains("Screen 640 x 1136", GUI.drawnLabels);
				Assert.Contains(GUI.drawnLabels, l => l.StartsWith("Textures:"));
				Assert.Contains(GUI.drawnLabels, l => l.StartsWith("Meshes:"));
				Assert.Contains(GUI.drawnLabels, l => l.StartsWith("Audio:"));

				EngineHost.Click(new Vector2(500, 15));
				EngineHost.Frames(2);
				Assert.DoesNotContain("60.00 FPS", GUI.drawnLabels);

				EngineHost.Seconds(5);
				Assert.Equal(2, log.Count("Overall memory usage: "));
			}

			Vector3 topRight = Camera.main.ViewportToWorldPoint(new Vector3(1, 1));
			Vector3 bottomLeft = Camera.main.ViewportToWorldPoint(new Vector3(0, 0));
			FpsLabel fps = Object.FindObjectOfType<FpsLabel>();
			VersionLabel version = Object.FindObjectOfType<VersionLabel>();
			Assert.Same(camera.transform, fps.transform.parent);
			Assert.Equal(topRight.x, fps.transform.position.x, 4);
			Assert.Equal(topRight.y, fps.transform.position.y, 4);
			Assert.Equal("60.00", fps.fpsText.text);
			Assert.Equal(topRight.x, version.transform.position.x, 4);
			Assert.Equal(bottomLeft.y, version.transform.position.y, 4);
			Assert.Equal(VoRemember.kCurrentVersion, version.versionText.text);
		}
		finally {
			EngineHost.isDebugBuild = false;
		}
	}
}
