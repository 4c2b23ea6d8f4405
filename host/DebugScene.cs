using Host;
using UnityEngine;

/// <summary>
/// The x4Debug scene of a debug build: Diagnostics with its cheats panel shown and its memory log
/// on, the frame rate at the camera's top-right corner and the version at its bottom-right. The
/// labels join the game camera of the first scene. Also the ClearData scene, which erases the
/// saved data when it starts.
/// </summary>
public static class DebugScene {
	public static void Register() {
		Boot.Scene("x4Debug", BuildDebug);
		Boot.Scene("ClearData", delegate { Build.Make<ClearData>("ClearData", null); });
	}

	static void BuildDebug() {
		Diagnostics diagnostics = Build.Make<Diagnostics>("Diagnostics", null);
		diagnostics.outputToConsole = true;
		diagnostics.ToggleCheats();

		FpsLabel fps = Build.Make<FpsLabel>("FpsLabel", null);
		fps.fpsText = MakeText(fps.gameObject);

		VersionLabel version = Build.Make<VersionLabel>("VersionLabel", null);
		version.versionText = MakeText(version.gameObject);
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
