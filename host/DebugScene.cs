using UnityEngine;

/// <summary>
/// The x4Debug scene of a debug build: Diagnostics with its cheats panel shown and its memory log
/// on, the frame rate at the camera's top-right corner and the version at its bottom-right. The
/// labels join the game camera of the first scene. Also the ClearData scene, which erases the
/// saved data when it starts.
/// </summary>
public static class DebugScene {
	public static void Register() {
		EngineHost.RegisterScene("x4Debug", BuildDebug);
		EngineHost.RegisterScene("ClearData", () => new GameObject("ClearData", typeof(ClearData)));
	}

	static void BuildDebug() {
		Diagnostics diagnostics = new GameObject("Diagnostics").AddComponent<Diagnostics>();
		diagnostics.outputToConsole = true;
		diagnostics.ToggleCheats();

		// Both labels read their text field in Awake, so it is set while the object is inactive.
		GameObject fps = new GameObject("FpsLabel");
		fps.SetActive(false);
		fps.AddComponent<FpsLabel>().fpsText = MakeText(fps);
		fps.SetActive(true);

		GameObject version = new GameObject("VersionLabel");
		version.SetActive(false);
		version.AddComponent<VersionLabel>().versionText = MakeText(version);
		version.SetActive(true);
	}

	// Right-aligned text, so it stays inside the corner it is pinned to.
	static LetterSpacer MakeText(GameObject go) {
		LetterSpacer text = go.AddComponent<LetterSpacer>();
		text.font = new Font("Debug");
		text.characterSize = 0.1f;
		text.offset = 1f;
		return text;
	}
}
