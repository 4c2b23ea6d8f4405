/*
 * Runs the launch sequence as a singleton: Awake sets frame rate and orientation, puts the title
 * letters at their spawn points and starts Google Play setup. When fakeFirstScene is set, it loads
 * the saved data, devices and helper scenes synchronously, starts the game and removes itself.
 * Otherwise StartAnimation steps the title letters through a two-row grid of positions, one step
 * every moveTime, and hides the additive loading of the layout, sound and game scenes, the
 * cloud-sync wait and save migration behind those steps. BeginningTransition then fades the black
 * overlays and hands the title to MainMenu or Tutorial. After reporting achievements, the object
 * destroys itself.
 */
using UnityEngine;
using System.Collections;

public class FirstScene : VoSingleton<FirstScene> {

	/* ** * STANDARD * ** */

	public GameCamera gameCamera;
	/// <summary>
	/// moveCameraFast is the camera move duration and the delay before the small overlay fades; the
	/// big overlay fades in half of it.
	/// </summary>
	public float moveCameraFast = 1f, disappearTime = 1f, startOffset = 90f;

	public bool fakeFirstScene;

	//SETTERS
	public LetterSpacer[] title;
	public Transform[] spawn;
	public TwoDeeSprite smallBlack, bigBlack;
	/// <summary>
	/// MoveLetter reads these by column 0–5 and row 0–1; BuildPositions fills them in the editor.
	/// </summary>
	public Vector3[] positions0, positions1;	//POSITIONS IN THREE'S ARRANGEMENT
	/// <summary>
	/// Set up in Awake so that row index y picks positions0 or positions1; it stays unset on the
	/// fakeFirstScene path.
	/// </summary>
	Vector3[][] positions;

	/// <summary>
	/// Length of each letter move and of the pause between animation steps.
	/// </summary>
	float moveTime = 0.25f;

	public AudioClip whiff;
	public AudioSource source;

	public Spinner spinner;
    /// <summary>
    /// Upper bound in seconds on the wait for the first Google Play cloud sync.
    /// </summary>
    public float googleCloudSyncWaitTime = 6f;

	//WITHIN COROUTINE
	float lastAction;

	[ContextMenu("BuildPositions")]
	public void BuildPositions() {
		positions0 = new Vector3[6] ;
		positions1 = new Vector3[6] ;
		for(int q = 0 ; q < 6 ; q++) {
			positions0[q] = title[q].transform.position;
			positions1[q] = positions0[q] + Vector3.up * 40f;
		}
	}

	[ContextMenu("RESET GAME")]
	public void ClearMemory() {
		// Deletes every PlayerPrefs key, so all saved progress and settings are lost.
		PlayerPrefs.DeleteAll();
	}

	public override void Awake() {
		base.Awake();

		// Only the instance held by the singleton continues; any other copy stops here.
		if(I != this) {
			return;
		}

		Application.targetFrameRate = 60;
		QualitySettings.vSyncCount = 1;

		// spawn must have at least as many entries as title.
		for(int q = 0 ; q < title.Length ; q++) {
			title[q].transform.position = spawn[q].position;
		}

		// Started here so the sync can progress during the animation, which later polls it.
		VoSingleton<GooglePlayData>.I.Initialize();

		if(BuildManager.type == BuildType.DEMO) {
			if(spinner != null) {
				spinner.gameObject.SetActive(false);
			}
		}

		// Shortcut path: no animation and no loading screen; the game part loads straight away and
		// this object is destroyed.
		if(fakeFirstScene) {

			VoRemember.Load();

			VoDevices.Initialize();
			//FOR THREE'S END--NO LOADING SCREEN, MIGRATE AND GO
			Application.LoadLevelAdditive("x2Layouts");
			Application.LoadLevelAdditive("x3Sounds");
			
			if(Debug.isDebugBuild) {
				Application.LoadLevelAdditive("x4Debug");
			}
			
			VoSingleton<GameCenterData>.I.Initialize();
			VoSingleton<Threes>.I.LoadPart();
			
			Destroy(gameObject);
			return;
		}


		// Width in inches, since the pixel count is divided by dots per inch. For example, 1536 px
		// at 264 dpi gives about 5.8, so upside-down portrait is allowed. Landscape is always off.
		float iOSScreenRatio = Screen.width / Screen.dpi ;
		Screen.autorotateToPortrait = true;
		Screen.autorotateToPortraitUpsideDown = (iOSScreenRatio > 2.5f);
		Screen.autorotateToLandscapeLeft = false;
		Screen.autorotateToLandscapeRight = false;
	
		positions = new Vector3[2][];
		positions[0] = positions0;
		positions[1] = positions1;

		// Input stays disabled while the launch sequence runs.
		VoInput.disabled = true;

		// Demo builds clear remembered data on every launch.
		if(BuildManager.type == BuildType.DEMO) {
			VoRemember.Clear();
		}

		StartCoroutine(StartAnimation());
	}

	//DEAL WITH SMOOTH LOAD OPTIONS

	IEnumerator StartAnimation () {
		if(Debug.isDebugBuild) {
			Application.LoadLevelAdditive("x4Debug");
		}

		// Settings are read in local-only mode. With battery saving on, the game runs at 30 fps
		// with vsync every second frame.
		VoRemember.onlyLocalSave = true;
		bool playSound = VoRemember.firstRun || !VoRemember.Bool("sfxDisabled") ;
		if(VoRemember.Bool("BatteryState")) {
			Application.targetFrameRate = 30;
			QualitySettings.vSyncCount = 2;
		}
		VoRemember.onlyLocalSave = false;

		float t = 0;

		// Each step waits moveTime, starts the letter moves and the whiff, then does one loading
		// job, so the loading time sits behind the animation.
		yield return new WaitForSeconds(moveTime);

		lastAction = Time.realtimeSinceStartup;

		StartCoroutine(MoveLetter(title[1], 2, 0));
		if(playSound) { source.PlayOneShot(whiff,0.5f); }

			yield return new WaitForSeconds(moveTime);

			lastAction = Time.realtimeSinceStartup;

			t = Time.realtimeSinceStartup;
			Application.backgroundLoadingPriority = ThreadPriority.High;
			AsyncOperation asyncLayout = Application.LoadLevelAdditiveAsync("x2Layouts");
			asyncLayout.allowSceneActivation = true;
			// Scene activation is allowed here, so the loop just waits until loading is nearly
			// done.
			while(asyncLayout.progress < 0.9f) {
				yield return 0;
			}
			Debug.Log("Load & Activate Layouts: " + (Time.realtimeSinceStartup - t) + " seconds");

		StartCoroutine(MoveLetter(title[0], 0, 0));
		StartCoroutine(MoveLetter(title[1], 3, 0));
		if(playSound) { source.PlayOneShot(whiff,0.5f); }

			yield return new WaitForSeconds(moveTime);

			lastAction = Time.realtimeSinceStartup;

			t = Time.realtimeSinceStartup;
			Application.backgroundLoadingPriority = ThreadPriority.High;
			AsyncOperation asyncSounds = Application.LoadLevelAdditiveAsync("x3Sounds");
			// While activation is held, progress stops at 0.9, which is why the loop exits there.
			// The sound scene becomes active only in the next step.
			asyncSounds.allowSceneActivation = false;
			while(asyncSounds.progress < 0.9f) {
				yield return 0;
			}
			yield return 0;
			yield return 0;
			Debug.Log("Load Sounds: " + (Time.realtimeSinceStartup - t) + " seconds");

		StartCoroutine(MoveLetter(title[0], 0, 1));
		StartCoroutine(MoveLetter(title[1], 3, 1));
		StartCoroutine(MoveLetter(title[3], 5, 0));
		if(playSound) { source.PlayOneShot(whiff,0.5f); }

			yield return new WaitForSeconds(moveTime);

			lastAction = Time.realtimeSinceStartup;

			t = Time.realtimeSinceStartup;
			asyncSounds.allowSceneActivation = true;
			yield return 0;
			yield return 0;
			Debug.Log("Activate Sounds: " + (Time.realtimeSinceStartup - t) + " seconds");

			StartCoroutine(MoveLetter(title[0], 0, 1));
			StartCoroutine(MoveLetter(title[1], 2, 1));
			StartCoroutine(MoveLetter(title[3], 4, 0));
			StartCoroutine(MoveLetter(title[4], 5, 1));
			if(playSound) { source.PlayOneShot(whiff,0.5f); }

				yield return new WaitForSeconds(moveTime);

				lastAction = Time.realtimeSinceStartup;

				t = Time.realtimeSinceStartup;
				float waitForCloudSync = 0;
				// Waits only while a response is pending and the first sync is not done. The time
				// counts deltaTime, so 6 seconds is about 360 frames at 60 fps.
				while(VoSingleton<GooglePlayData>.I.WaitingForServerResponse() &&
					!VoSingleton<GooglePlayData>.I.CloudDataInitialSyncDone() &&
					waitForCloudSync < googleCloudSyncWaitTime) {
					waitForCloudSync += Time.deltaTime;
					yield return 0;
				}
				Debug.Log("Init Google Play and Cloud Data: " + (Time.realtimeSinceStartup - t) + " seconds");

				// Saved data is loaded only after the wait ends, whether by sync, by no pending
				// request or by timeout.
				VoRemember.Load();
				VoDevices.Initialize();

				t = Time.realtimeSinceStartup;
				
				Application.backgroundLoadingPriority = ThreadPriority.High;
				AsyncOperation asyncGame = Application.LoadLevelAdditiveAsync("x1Game");
				// The game scene is held back until the first-run settings, migration and
				// CelebrateRank are done.
				asyncGame.allowSceneActivation = false;
				while(asyncGame.progress < 0.9f) {
					yield return 0;
				}
				Debug.Log("Load Game: " + (Time.realtimeSinceStartup - t) + " seconds");

			StartCoroutine(MoveLetter(title[0], 0, 0));
			StartCoroutine(MoveLetter(title[1], 2, 0));
			StartCoroutine(MoveLetter(title[2], 3, 1));
			StartCoroutine(MoveLetter(title[3], 4, 0));
			StartCoroutine(MoveLetter(title[4], 5, 0));
			if(playSound) { source.PlayOneShot(whiff,0.5f); }

				yield return new WaitForSeconds(moveTime);

				// On a first run, music and sound effects are forced on.
				if(VoRemember.firstRun) {
					Debug.Log("FIRST RUN");
					VoMusic.SetState(true);
					VoAudio.sfxEnabled = true;
				}

				// For an old version "1.0.1" or no stored version, plain ints are rewritten as
				// CryptoInt values, including the per-tile records and, for a game in progress,
				// the grid, the next value and the spawn lists. The current version is then stored
				// and flushed. Only the RecordMost keys are written with onlyLocalSave off.
				if(VoRemember.newVersion) {
					Debug.Log("UPDATING VERSION");
					VoRemember.onlyLocalSave = true;
					string oldVersion = VoRemember.String("Version");
					if(oldVersion == "1.0.1" || oldVersion == string.Empty) {
						VoRemember.CryptoInt("EarnedScoreValueScore",VoRemember.Int("EarnedScoreValueScore"));
						VoRemember.CryptoInt("EarnedScoreValueRank",VoRemember.Int("EarnedScoreValueRank"));
						for(int q = 1 ; q <= Threes.kMaxSupportedTiles ; q++) {
							VoRemember.onlyLocalSave = false;
							VoRemember.CryptoInt("RecordMost"+q, VoRemember.Int("RecordMost"+q));
							VoRemember.onlyLocalSave = true;
							VoRemember.CryptoInt("EarnedScoreValueMostRank"+q,VoRemember.Int("EarnedScoreValueMostRank"+q));
						}
						if(VoRemember.Bool("InProgress")) {
							for(int q = 0 ; q < Threes.kMaxGridLength ; q++) {
								VoRemember.CryptoInt("Grid"+q,VoRemember.Int("Grid"+q));
							}
							VoRemember.CryptoInt("NextValue",VoRemember.Int("NextValue"));
							
							VoRemember.PseudoListInt("SpawnNumbers",VoRemember.PseudoListIntOld("SpawnNumbers"));
							VoRemember.PseudoListInt("SpawnSpecial",VoRemember.PseudoListIntOld("SpawnSpecial"));
						}
					}
					VoRemember.String("Version",VoRemember.kCurrentVersion);
					VoRemember.Flush();
					VoRemember.onlyLocalSave = false;
				}

				//Already Did, just setting for When BestReached


				int recordRank = VoRemember.Int("RecordRank");
				VoRemember.onlyLocalSave = true;
				
				// Copies the current RecordRank into the local-only CelebrateRank key.
				VoRemember.Int("CelebrateRank",recordRank);

				VoRemember.onlyLocalSave = false;


				t = Time.realtimeSinceStartup;
				// Two frames after activation are timed, and two more pass before the next letter
				// step.
				asyncGame.allowSceneActivation = true;
				yield return 0;
				yield return 0;
				Debug.Log("Activate Game: " + (Time.realtimeSinceStartup - t) + " seconds");
				yield return 0;
				yield return 0;

				StartCoroutine(MoveLetter(title[0], 0, 0));
				StartCoroutine(MoveLetter(title[1], 1, 0));
				StartCoroutine(MoveLetter(title[2], 2, 1));
				StartCoroutine(MoveLetter(title[3], 3, 0));
				StartCoroutine(MoveLetter(title[4], 4, 0));
				StartCoroutine(MoveLetter(title[5], 5, 1));
				if(playSound) { source.PlayOneShot(whiff,0.5f); }

					yield return new WaitForSeconds(moveTime);

					t = Time.realtimeSinceStartup;
					// Game setup and music start only after x1Game has been activated.
					VoSingleton<Threes>.I.LoadPart();
					VoSingleton<VoMusic>.I.Begin();
					yield return 0;
					yield return 0;
					Debug.Log("Final loading: " + (Time.realtimeSinceStartup - t) + " seconds");

					StartCoroutine(MoveLetter(title[0], 0, 0));
					StartCoroutine(MoveLetter(title[1], 1, 0));
					StartCoroutine(MoveLetter(title[2], 2, 0));
					StartCoroutine(MoveLetter(title[3], 3, 0));
					StartCoroutine(MoveLetter(title[4], 4, 0));
					StartCoroutine(MoveLetter(title[5], 5, 0));
					if(playSound) { source.PlayOneShot(whiff,0.5f); }

						yield return new WaitForSeconds(moveTime);

						// The animation ends here; the transition coroutine takes over.
						StartCoroutine(BeginningTransition());
						yield break;



	}

	IEnumerator BeginningTransition () {

		yield return 0;
		
		// Unfinished tutorial: Tutorial is prepared and MainMenu too, and the title goes to
		// Tutorial.Begin. Game in progress with the tutorial done: the title fades, then goes to
		// MainMenu. Otherwise MainMenu owns the title at once.
		bool startTutorial = !VoRemember.Bool("CompletedTutorial");
		VoRemember.onlyLocalSave = true;
		bool hideTitle = VoRemember.Bool("InProgress") && !startTutorial;
		VoRemember.onlyLocalSave = false;

		if(startTutorial) {
			VoSingleton<Tutorial>.I.Prep(true);
		}

		if(!hideTitle) {
			MainMenu.instance.Prep();
		}

		if(!hideTitle && !startTutorial) {
			MainMenu.instance.OwnTitle(title);
		}

		if(spinner != null && spinner.gameObject.activeInHierarchy) {
			spinner.Die();
		}

		gameCamera.StartGame(moveCameraFast);

		StartCoroutine(DisappearBigBlack());
		
		// The small overlay and the title fade start only after the camera move time.
		yield return new WaitForSeconds(moveCameraFast);
		
		StartCoroutine(DisappearSmallBlack());
		
		if(startTutorial) {
			VoSingleton<Tutorial>.I.Begin(title);
		}
		
		if(hideTitle) {
			StartCoroutine(DisappearTitle());
		}

		// Waits for the fades to finish, plus a margin, before reporting.
		yield return new WaitForSeconds(disappearTime+1.01f);

		/* GOOGLE BULLSHIT */
		VoBinding.GoogleTakeoff("UA-00000000-0");
		// Reports each rank from 1 to RecordRank, capped at kMaxSupportedTiles. For example,
		// RecordRank 4 reports four achievements, each "Make" plus that rank's tile value.
		for(int q = 1 ; q <= VoRemember.Int("RecordRank") ; q++) {
			if(q <= Threes.kMaxSupportedTiles) {
				string achName = "Make"+Threes.GetValue(q);
				VoSingleton<GooglePlayData>.I.ReportAchievement(achName, 100f);
			}
		}
		
		Destroy(gameObject);
	}

	IEnumerator MoveLetter (LetterSpacer letter, int x, int y) {
		// Offset upward by VoHelp.Delerp of the camera orthographic size, clamped to 0..1 and
		// scaled to at most 45 units.
		Vector3 tallOffset = Vector3.up * Mathf.Clamp01(VoHelp.Delerp(480f, 569f, Camera.main.orthographicSize)) * 45f;
		Transform trans = letter.transform;

		// The start is read when the move begins, so a letter moved again in a later step
		// continues from where it stands.
		Vector3 startPos = trans.position;
		Vector3 endPos = positions[y][x] + tallOffset;

		float t = 0f;
		// Advances by the fixed timestep once per physics step, so a move spans moveTime of game
		// time.
		while(t < moveTime) {
			t += Time.fixedDeltaTime;
			float p = VoHelp.Smooth(Mathf.Clamp01(t/moveTime),1);

			trans.position = VoHelp.FreeLerp(startPos, endPos, p);

			yield return new WaitForFixedUpdate();
		}
	}

	IEnumerator DisappearBigBlack () {
		float t = 0;
		while(t < moveCameraFast*0.5f) {
			t += Time.fixedDeltaTime;
			// Eased alpha going from 1 to 0 over half of moveCameraFast; the object is destroyed
			// afterwards.
			bigBlack.color.a = VoHelp.Smooth(1f - t/(moveCameraFast*0.5f),1);
			bigBlack.Commit();

			yield return new WaitForFixedUpdate();
		}
		Destroy(bigBlack.gameObject);
	}
	IEnumerator DisappearSmallBlack () {
		// Half the fade time when a game is in progress; for example, disappearTime 1 gives 0.5
		// seconds.
		float useTime = Threes.InProgress() ? disappearTime*0.5f : disappearTime;

		float t = 0;
		while(t < useTime) {
			t += Time.fixedDeltaTime;
			smallBlack.color.a = 1f - t/useTime;
			smallBlack.Commit();

			yield return new WaitForFixedUpdate();
		}
		Destroy(smallBlack.gameObject);
	}

	IEnumerator DisappearTitle () {
		float useTime = Threes.InProgress() ? disappearTime*0.5f : disappearTime;
		
		float t = 0;
		while(t < useTime) {
			t += Time.fixedDeltaTime;
			foreach(LetterSpacer l in title) {
				l.SetAlpha(1f - t/useTime);
			}

			yield return new WaitForFixedUpdate();
		}
		// After the fade, MainMenu takes the title and each letter's alpha is set back to 1.
		MainMenu.instance.OwnTitle(title);
		foreach(LetterSpacer l in title) {
			l.SetAlpha(1f);
		}
	}
}
