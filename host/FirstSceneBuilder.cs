using UnityEngine;

namespace Host {
	/// <summary>
	/// The first scene: the main camera, and FirstScene with the title letters, where they fly in
	/// from, their resting spots, the black overlays, its audio and the loading spinner. Running it
	/// runs the intro, which loads the other scenes.
	/// </summary>
	public static class FirstSceneBuilder {
		public const string kName = "x0First";

		public static readonly string[] titleLetters = { "M", "E", "R", "G", "E", "S" };

		// Six columns, 64 units apart, centred; row 1 is 40 units above row 0.
		const float kColumnStep = 64f;
		const float kTitleY = 250f;

		public static void Build() {
			Camera camera = Host.Build.Make<Camera>("Main Camera", null, new Vector3(0f, 0f, -1000f));
			camera.gameObject.tag = "MainCamera";
			camera.orthographic = true;
			camera.orthographicSize = Screen.height * 0.5f;
			GameCamera gameCamera = camera.gameObject.AddComponent<GameCamera>();

			Transform titleRoot = Host.Build.Go("Title", null, 0f, 0f, -20f).transform;
			Transform spawnRoot = Host.Build.Go("Spawns", null).transform;
			int count = titleLetters.Length;
			LetterSpacer[] title = new LetterSpacer[count];
			Transform[] spawn = new Transform[count];
			Vector3[] positions0 = new Vector3[count];
			Vector3[] positions1 = new Vector3[count];
			for (int q = 0; q < count; q++) {
				float x = (q - (count - 1) * 0.5f) * kColumnStep;
				title[q] = Host.Build.Text("Letter" + q, titleRoot, new Vector3(x, kTitleY, 0f), titleLetters[q], 10f, 1);
				spawn[q] = Host.Build.Go("Spawn" + q, spawnRoot, x, -Screen.height, -20f).transform;
				positions0[q] = new Vector3(x, kTitleY, -20f);
				positions1[q] = positions0[q] + Vector3.up * 40f;
			}

			GameObject go = Host.Build.Go("FirstScene");
			FirstScene first = go.AddComponent<FirstScene>();
			first.gameCamera = gameCamera;
			first.title = title;
			first.spawn = spawn;
			first.positions0 = positions0;
			first.positions1 = positions1;
			first.smallBlack = Host.Build.Panel("SmallBlack", null, new Vector3(0f, 0f, -10f), Color.black, Screen.width, Screen.height);
			first.bigBlack = Host.Build.Panel("BigBlack", null, new Vector3(0f, 0f, -500f), Color.black, Screen.width * 2f, Screen.height * 2f);
			first.source = Host.Build.Source("Source", go.transform);
			first.whiff = Host.Build.Silent("whiff", 0.3f);
			Spinner spinner = Host.Build.Make<Spinner>("Spinner", null, new Vector3(0f, -400f, -30f));
			spinner.sprite = spinner.gameObject.AddComponent<TwoDeeSprite>();
			Host.Build.Sprite(spinner.sprite, "threes_pre_3");
			first.spinner = spinner;
		}
	}
}
