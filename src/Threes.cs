/*
 * Runs a sliding-tile number game as a singleton MonoBehaviour. Awake builds fixed pools of slots
 * and tiles, StartGame or LoadGame fills a board, and Update turns swipes, flicks and arrow keys
 * into a direction each frame. ShiftGrid plans every slot's effect on a scratch copy, so one
 * planner serves the drag preview, the real move and the four-way end test. A real move then goes
 * through ApplyShift, DoSpawn on the trailing edge and PredictFuture for the next value. When no
 * direction changes the grid and no slot is empty, the state turns LOST, and CountScore tallies
 * and reports the board before ExitGame. Progress persists through VoRemember keys.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using ArabicSupport;

/// <summary>
/// Per-board data (grid, tile pool, leaderboard) lives on the one instance, which the static
/// helpers below reach through VoSingleton&lt;Threes&gt;.I. Game state, score and settings are
/// static fields shared with other classes.
/// </summary>
public class Threes : VoSingleton<Threes> {
	public static string gameName = "Threes";
	/// <summary>
	/// The grid arrays are sized for this 4x4 maximum even on smaller boards, because OneDeeMax
	/// always uses a row stride of kMaxGridSize. For example, cell (2,1) is index 2+1*4 = 6
	/// whatever gridSize is.
	/// </summary>
	public const int kMaxGridSize = 4;
	public const int kMaxGridLength = kMaxGridSize*kMaxGridSize;
	/// <summary>
	/// Size of the tile pool built in Awake. Once all of them are in use, SpawnTile logs an error
	/// and returns null.
	/// </summary>
	public const int kMaxTiles = 20;
	/// <summary>
	/// Highest rank that gets card art, a new-card celebration and achievements. GetValue(12) is
	/// 3*2^11 = 6144, and a merge whose result is above this rank locks the board in Update.
	/// </summary>
	public const int kMaxSupportedTiles = 12;
	/// <summary>
	/// How many tiles DoSpawn places per move. The count is further capped by the empty slots and
	/// by the candidate edge slots.
	/// </summary>
	public static int spawnAmount = 1;
	public static bool kCycleGames = false;
	/// <summary>
	/// When above zero, DoSpawn places GetValue(SPAWNHACK) instead of the predicted value. The
	/// preview still shows the prediction.
	/// </summary>
	public int SPAWNHACK = 0;
	
	/// <summary>
	/// One set of rules per entry in modes. Awake takes modes[1], so the modes array needs at least
	/// two entries.
	/// </summary>
	[System.Serializable]
	public class Settings {
		public int kStartSize = 4;
		/// <summary>
		/// How many tiles StartGame lands at the start. The boosted corner tile, when one is
		/// placed, counts toward this number.
		/// </summary>
		public int kStartSpawnNumbers = 9;
		public int kSpawnAmnt = 1;
		/// <summary>
		/// Passed as the constructor argument of the PseudoList that deals the values 1, 2 and 3.
		/// </summary>
		public int kNumberRandomness = 4;
		/// <summary>
		/// Number of zeros placed next to the single 1 in the special list. With 20, one entry in
		/// 21 of that list asks GetNextValue for a bonus value.
		/// </summary>
		public int kSpecialRareness = 20;
		/// <summary>
		/// How many ranks below the board's highest a bonus value is taken from in GetNextValue.
		/// DoSpawn also uses it as the width of the random rank range for values above 3.
		/// </summary>
		public int kSpecialDemotion = 3;
		public int kMaxMoves = 10;
		/// <summary>
		/// Value powerupDelay is reset to after a powerup spawns. kPowerupDelayInit is the value it
		/// starts from in a new game.
		/// </summary>
		public int kPowerupDelay = 10;
		public int kPowerupDelayInit = 10;
		public int kMovesPerBite = 3;
		public bool infiniteMoves = false;
		public bool onlyMergeSame = false;
		public bool spawnPowerups = true;
		public bool multiplayer = false;
	}
	
	/// <summary>
	/// Feel constants for dragging. slideMod multiplies previewP before the 0.3 and 0.4 thresholds
	/// in Update are checked, so with slideMod 8 a drag of only 0.0375 of a slot commits a move on
	/// release.
	/// </summary>
	[System.Serializable]
	public class Tweaks {
		public float slideMod = 8f;
		public float borderMove = 20f;
		public float holdTime = 0.5f;
		public float holdJump = 0.5f;
		public float holdThreshold = 0.8f;
	}
	public Tweaks tweaks;
	
	[System.Serializable]
	public class UI {
		public MainMenu mainMenu;
		public Menu namePlaque;
		public Menu pauseMenu;
		public NewCardMenu newCardMenu;
		public MidgameMenu midMenu;
		public Menu moreMenu;
		public LetterSpacer info;
		public LetterSpacer done;
		public LocalizedText doneLocalizedText;
		public LetterSpacer swipeText;
		public LocalizedText swipeLocalizedText;
		public Transform swipeTrans;
		/// <summary>
		/// PredictFuture and Update index futureCards, futureSprite and futureNumber from 0 to 2,
		/// so each array needs at least three entries.
		/// </summary>
		public GameObject[] futureCards;
		public TwoDeeSprite[] futureSprite;
		public TwoDeeSprite[] futureNumber;
		public Transform board;
		public GameObject outline;
		public GameObject outlineShort;
		public ParticleSystem confetti;
	}
	public UI ui;
	
	public Transform swipeTarget;
	
	[System.Serializable]
	public class Mode {
		public string name;
		public Transform button;
		public Settings settings;
	}
	public Mode[] modes;
	
	// CONSTRUCTION
	
	[System.Serializable]
	public class Prefabs {
		public Transform slotPrefab;
		public Tile tilePrefab;
	}
	public Prefabs prefabs;
	
	// SOUND
	
	[System.Serializable]
	public class Sound {
		public AudioClip whiff;
		public AudioClip spawn;
		public AudioClip click;
		public AudioClip deepClick;
		public AudioClip[] finalCount;
		public AudioClip fanfare;
		public AudioClip whoosh;
		public AudioClip bip;
	}
	public Sound sound;
	
	[System.Serializable]
	public class Colors {
		public Color oneColor;
		public Color twoColor;
		public Color blue;
		public Color gold;
		public Color menuColor;
		public Color borderColor;
		public Color textColor;
		public Color nightHighCardColor;
		public Color redHighCardColor;
	}
	public Colors colors;
	
	/// <summary>
	/// Pixel size of one slot. CoordsToWorld multiplies by these values and Update divides drag
	/// distances by them, which turns pixels into slot units.
	/// </summary>
	public int kSlotWidth = 84;
	public int kSlotHeight = 120;
	
	public string[] names;
	public UnityEngine.Font numberFont;
	
	// STORE ANIMATION DATA
	
	[System.Serializable]
	public class Animations {
		public int dead;
		public int idle;
		public int nextH;
		public int nextV;
		public int noise;
		public int smile;
		/// <summary>
		/// Filled in Awake with the six fields above in the order dead, idle, nextH, nextV, noise,
		/// smile, so callers can pick one by index.
		/// </summary>
		public int[] allData;
	}
	public Animations[] animations;
	
	// BORDERS
	
	[System.Serializable]
	public class Borders {
		public Transform[] walls;
	}
	public Borders borders;
	
	// STATE VARIABLES
	
	public static GameState state;
	
	/// <summary>
	/// gridSize is the current board side and gridLength is gridSize*gridSize. Most per-board loops
	/// run to gridLength over raw grid indices.
	/// </summary>
	public static int gridSize;
	public static int gridLength;
	
	// The actual grid, as a 1D slot array, bottom-left to top-right
	private Slot[] grid;
	/// <summary>
	/// Working copy of grid that ShiftGrid plans on. Moving a tile in a plan empties its scratch
	/// slot, which leaves the real grid untouched until ApplyShift runs.
	/// </summary>
	private Slot[] scratchGrid;
	
	// The stash of all possible tiles
	private Tile[] tiles;
	
	/// <summary>
	/// Empty transform created in Awake and parented under this object.
	/// </summary>
	private Transform inactive;
	
	// Temporary disable player from moving (between moves)
	private bool moveDelay = false;
	
	// Booleans that tell what gesture the player is currently performing
	public static bool doSpawn = false;
	/// <summary>
	/// Cleared while scores are counted, while tiles appear, and when a merge locks the board.
	/// Update reads no drag or key input while it is false.
	/// </summary>
	public static bool canMove = false;
	/// <summary>
	/// True while a drag that has actually moved is held. Update declares a local with the same
	/// name, so this field is reached there as this.sliding.
	/// </summary>
	private bool sliding = false;
	
	// Progress of the current preview
	public static float previewP = 0f;
	
	// Path of the current touch
	private float previewX = 0f;
	/// <summary>
	/// previewX and previewY hold the drag offset in slot units. Once a drag starts only one of
	/// them follows the finger, clamped between -1 and 1 on the chosen side of zero.
	/// </summary>
	private float previewY = 0f;
	
	// Prerecorded shift
	private ShiftResult saveResult = null;
	
	/// <summary>
	/// A negative value means no rig. At zero or above, Update forces previewX to this value and
	/// blocks moves even while input is otherwise disabled.
	/// </summary>
	private float rigPreview = -1;
	/// <summary>
	/// Scale of the next-card preview. It eases each frame toward 1.2 when a drag would change the
	/// grid, otherwise toward 1, and jumps to 1.4 right after a move.
	/// </summary>
	private float previewScale = 1;
	
	/// <summary>
	/// When set, drag distances are further divided by gridSize, so a full preview needs a drag
	/// across the whole board rather than across one slot.
	/// </summary>
	public static bool fleeBoard = false;
	
	public float nextSize = 1f;
	
	public bool kVerbose = false;
	public bool headTrackingEnabled = false;
	public AmazonHeadTrackingSettings headTrackingSettings;
	
	public static int numMoves;
	/// <summary>
	/// Direction of the last committed move. DoSpawn places new tiles on the edge opposite to it,
	/// and in the LOST state a flick or tap also sets it.
	/// </summary>
	public static Vector2 lastMoveDir;
	
	/// <summary>
	/// While true, Update starts with flicks ignored. The flag is cleared by the next committed
	/// move.
	/// </summary>
	public static bool tempDisableFlick = false;
	
	// Stats
	public static int score;
	/// <summary>
	/// Value that PredictFuture chose and shows. DoSpawn places it on the next move, and it is also
	/// saved under "NextValue" so a loaded game keeps the same preview.
	/// </summary>
	private int futureValue;
	/// <summary>
	/// Only raised by FindHighestRank, and reset to 1 by StartGame. CountScore declares a local of
	/// the same name that shadows this field.
	/// </summary>
	public static int highestRank;
	public static int movesLeft = 0;
	/// <summary>
	/// DoSpawn counts this down on each number spawn, but only while fewer than two powerup slots
	/// exist. At zero or below, if powerups are enabled, the next spawn is a powerup and the count
	/// resets.
	/// </summary>
	public static int powerupDelay;
	public static bool disableGold = false;
	/// <summary>
	/// When set, InBounds excludes row 0. In addition, hints, the new-card celebration and saving
	/// are all skipped.
	/// </summary>
	public static bool shortBoard = false;
	public static bool noGold = false;
	/// <summary>
	/// When set, InBounds excludes every row from 1 to gridSize-2, leaving only the top and bottom
	/// rows.
	/// </summary>
	public static bool disableCenter = false;
	
	/// <summary>
	/// Forces Update to rebuild the cached preview plan on the next frame, even if the drag
	/// direction has not changed.
	/// </summary>
	public static bool refreshPreview = false;
	// Score
	public static bool hinting = false;
	public static Score curScore;
	/// <summary>
	/// Position of curScore in the leaderboard's sorted scores after SaveScore. It stays -1 when
	/// AddScore rejects the score.
	/// </summary>
	public static int curScoreIndex = -1;
	public static int numRecords = 0;
	public static bool scoreRecord = false;
	public static bool rankRecord = false;
	/// <summary>
	/// Indexed by rank from 1 to kMaxSupportedTiles. An entry holds the new record count for that
	/// rank when it beat the stored record and is above 1; otherwise it holds 0.
	/// </summary>
	public static int[] mostRecords;
	/// <summary>
	/// In a real move, a squished tile whose value equals this, or twice this, counts as a refused
	/// move and sets didNope.
	/// </summary>
	public static int validNope = -1;
	/// <summary>
	/// Highest rank among the merge targets of the last move, or -1 when nothing merged. Because
	/// the merged value has already been written, it is the rank of the result.
	/// </summary>
	public static int lastHighestMerge = -1;
	
	private Scoreboard leaderboard;
	
	private bool desireToSave = false;
	/// <summary>
	/// DelaySave lowers this for the wait and then raises it again.
	/// </summary>
	private int abilityToSave = 0;
	
	// Settings
	public static Settings settings;
	
	/// <summary>
	/// World positions of the grid's corner cells, computed in Awake from the gridSize value
	/// current at that moment.
	/// </summary>
	public static Vector3 topRight;
	public static Vector3 bottomLeft;
	
	private bool refreshTiles = false;
	
	public static bool didNope = false;
	
	/// <summary>
	/// numbers deals the values 1, 2 and 3, and special mostly deals 0 with a rare 1. StartGame
	/// rebuilds both lists, and SaveGameForReal and LoadGame persist them.
	/// </summary>
	private PseudoList<int> numbers;
	private PseudoList<int> special;
	private PseudoList<int> random;
	
	[System.NonSerialized]
	public PseudoList<AnimTile> randomCards;
	/// <summary>
	/// Gold tiles that CountScore celebrates go in here. Update empties the list every frame, so an
	/// addition only triggers the next rebuild of randomCards.
	/// </summary>
	public static List<AnimTile> newCards;
	
	public static bool completedTutorial = false;
	
	public static bool tutorialGame = true;
	
	public static int numGames = 0;
	
	public static DateTime finishTime;
	
	/// <summary>
	/// The order here matters: settings and the slot and tile pools must exist before any game
	/// starts. Slot sprites are placed later, by SetGridSize.
	/// </summary>
	public override void Awake() {
		base.Awake();
		
		// Default rules until a mode is chosen. This needs modes to have at least two entries.
		settings = modes[1].settings;
		
		
		leaderboard = new Scoreboard(string.Empty);
		
		state = GameState.MENU;
		
		// CoordsToWorld depends on gridSize, which has not been set by SetGridSize at this point.
		bottomLeft = CoordsToWorld(0,0);
		topRight = CoordsToWorld(kMaxGridSize-1,kMaxGridSize-1);
		
		newCards = new List<AnimTile>();
		randomCards = new PseudoList<AnimTile>(1);
		
		inactive = new GameObject().transform;
		inactive.name = "Inactive";
		inactive.parent = transform;
		inactive.localPosition = Vector3.zero;
		
		// Create slots
		grid = new Slot[kMaxGridLength];
		scratchGrid = new Slot[kMaxGridLength];
		// Each live slot gets fixed coordinates from TwoDeeMax plus a sprite under the board.
		// Scratch slots get coordinates only, since ShiftGrid reads just their data.
		for (int i = 0; i < kMaxGridLength; i++) {
			grid[i] = new Slot(TwoDeeMax(i));
			grid[i].sprite = (Transform)Instantiate(prefabs.slotPrefab);
			grid[i].sprite.parent = ui.board;
			grid[i].twodee = grid[i].sprite.GetComponent<TwoDeeSprite>();
			scratchGrid[i] = new Slot(TwoDeeMax(i));
		}
		
		// Create tiles
		tiles = new Tile[kMaxTiles];
		// Every pooled tile starts hidden. SpawnTile hands them out in index order.
		for (int i = 0; i < kMaxTiles; i++) {
			tiles[i] = (Tile)Instantiate(prefabs.tilePrefab);
			tiles[i].transform.parent = ui.board;
			tiles[i].Initialize(i);
			tiles[i].Hide();
			tiles[i].name = "Tile "+i;
		}
		
		// Packs the six named ints into allData so they can be picked by index.
		foreach (Animations animation in animations) {
			animation.allData = new int[6];
			animation.allData[0] = animation.dead;
			animation.allData[1] = animation.idle;
			animation.allData[2] = animation.nextH;
			animation.allData[3] = animation.nextV;
			animation.allData[4] = animation.noise;
			animation.allData[5] = animation.smile;
		}
		
		// Stamps are only instantiated when none were assigned in the inspector. CountScore and
		// ExitGame index them up to gridLength.
		if (stamps.Length == 0) {
			stamps = new FinalStamp[kMaxGridLength];
			for (int i = 0; i < kMaxGridLength; i++) {
				stamps[i] = (FinalStamp)Instantiate(stampPrefab);
			}
		}
		
		// Stats are reloaded whenever the cloud data for this platform reports a changed stats
		// key.
		if (BuildManager.type == BuildType.IOS || BuildManager.type == BuildType.ANDROID) {
			GooglePlayData.I.CloudDataLoaded += CloudUpdatedEvent;
		} else if (BuildManager.type == BuildType.AMAZON) {
			GameCircleData.I.CloudDataLoaded += CloudUpdatedEvent;
		}
		
	}
	
	/// <summary>
	/// Sets the board size and lays out all 16 slot sprites. Cells inside InBounds go to their
	/// world position pushed 50 units forward, and every other cell is sent to kVeryFarAway.
	/// Because InBounds reads shortBoard and disableCenter, those flags should already hold their
	/// new values before this is called.
	/// </summary>
	private void SetGridSize(int size) {
		
		gridSize = size;
		gridLength = size*size;
		
		// Walks the full 4x4 array, not just gridLength, so sprites left over from a larger
		// previous board are moved off screen too.
		for (int i = 0; i < kMaxGridSize; i++) {
			for (int j = 0; j < kMaxGridSize; j++) {
				int raw = OneDeeMax(i,j);
				if (InBounds(new Vector2(i,j))) {
					grid[raw].sprite.localPosition = (Vector3)CoordsToWorld(i,j) + Vector3.forward * 50;
				} else {
					grid[raw].sprite.localPosition = (Vector3)MagicNumbers.kVeryFarAway;
				}
			}
		}
		
	}
	
	/// <summary>
	/// Returns the first pooled tile whose inUse is false, after marking it used and resetting its
	/// container transform. It also sets refreshTiles, so the next Update rebuilds randomCards.
	/// </summary>
	public static Tile SpawnTile() {
		for (int i = 0; i < kMaxTiles; i++) {
			Tile tile = VoSingleton<Threes>.I.tiles[i];
			if (tile.inUse) {
				continue;
			}
			tile.inUse = true;
			tile.isDead = false;
			tile.containerTrans.localPosition = Vector3.zero;
			tile.containerTrans.localScale = Vector3.one;
			VoSingleton<Threes>.I.refreshTiles = true;
			return tile;
		}
		// Reached only when all kMaxTiles tiles are in use. Callers use the result right away
		// without checking it.
		Debug.LogError("RAN OUT OF TILES");
		return null;
	}
	
	public static void HideTile(Tile tile) {
		tile.Hide();
	}
	
	public void ShowNewCard(int rank) {
		NewCardMenu.Load();
		ui.newCardMenu.rank = rank;
		ui.newCardMenu.Activate(null);
	}
	
	public void ResetPreviews() {
		sliding = false;
		previewP = 0f;
		previewX = 0f;
		previewY = 0f;
	}
	
	/// <summary>
	/// populate false is used by LoadGame, which fills the board itself afterwards. In that case
	/// only flags, generators and the UI are reset here.
	/// </summary>
	public void StartGame(bool populate) {
		
		state = GameState.PLAYING;
		if (BuildManager.type == BuildType.AMAZON) {
			if(headTrackingEnabled && !shortBoard)
				headTrackingSettings.ShowIndicator();
			else
				headTrackingSettings.HideIndicator();
		}
		ui.outline.SetActive(!shortBoard);
		ui.outlineShort.SetActive(shortBoard);
		ui.swipeText.SetAlpha(0);
		ui.done.SetAlpha(0);
		
		ResetPreviews();
		saveResult = null;
		
		// Clears all 16 slots rather than gridLength, because the previous game may have used a
		// larger board.
		for (int i = 0; i < kMaxGridLength; i++) {
			grid[i].Clear(true);
		}
		
		// Must run before the spawn loop below, because that loop draws indices from
		// gridSize*gridSize.
		SetGridSize(settings.kStartSize);
		ShowGrid(true);
		
		// GENERATOR
		
		numbers = new PseudoList<int>(settings.kNumberRandomness);
		numbers.Add(1);
		numbers.Add(2);
		numbers.Add(3);
		numbers.GenerateList();
		numbers.Shuffle();
		
		// One 1 among kSpecialRareness zeros. GetNextValue treats drawing the 1 as a request for a
		// bonus value.
		special = new PseudoList<int>(1);
		special.Add(1);
		for (int i = 0; i < settings.kSpecialRareness; i++) {
			special.Add(0);
		}
		special.GenerateList();
		special.Shuffle();
		
		score = 0;
		highestRank = 1;
		
		if (populate) {
			
			VoBinding.Checkpoint("Gameflow","New Game");
			
			int numToLand = settings.kStartSpawnNumbers;
			
			// onlyLocalSave is switched on around writes and reads that should stay on the device,
			// and must be switched back off afterwards.
			VoRemember.onlyLocalSave = true;
			bool boostCorner = VoRemember.Bool("Boost2");
			int boostSlot = VoRemember.Int("BoostCorner");
			VoRemember.String("StartTimestamp",DateTime.Now.ToBinary().ToString());
			VoRemember.onlyLocalSave = false;
			int landNum = 0;
			
			// The best rank ever reached, capped at 13.
			int bestRank = Mathf.Min(GetLeaderboard().GetHighRank(),13);
			// The corner boost needs the setting on and a best rank above 4. boostSlot 0 to 3
			// selects (0,3), (3,3), (3,0) and (0,0); row 3 is the top row, since the grid runs
			// from bottom-left.
			if (boostCorner && bestRank > 4) {
				int spawnAt = 0;
				switch (boostSlot) {
				case 0: spawnAt = OneDeeMax(0,3); break;
				case 1: spawnAt = OneDeeMax(3,3); break;
				case 2: spawnAt = OneDeeMax(3,0); break;
				case 3: spawnAt = OneDeeMax(0,0); break;
				}
				grid[spawnAt].type = SlotType.NUMBER;
				// Three ranks below the best, because dividing by 8 drops three doublings. For
				// example, best rank 7 gives 192/8 = 24, which is rank 4.
				grid[spawnAt].value = GetValue(bestRank)/8;
				
				Tile tile = SpawnTile();
				tile.SetSlot(grid[spawnAt],0,SlotType.EMPTY);
				tile.GotoCoords(TwoDeeCur(spawnAt));
				// Tiles appear one after another, 0.025 s apart, in landing order.
				tile.AppearDelay(landNum*0.025f);
				
				numToLand --;
				landNum ++;
			}
			
			// Initial spawn minus one
			while (numToLand > 0) {
				// Picks a random index and retries whenever that slot is occupied. The loop ends
				// only after numToLand tiles are placed, so it depends on the board having at
				// least that many empty slots.
				int rand = UnityEngine.Random.Range(0,gridSize*gridSize);
				int target = OneDeeMax(TwoDeeCur(rand));
				if (grid[target].type != SlotType.EMPTY) {
					continue;
				}
				
				if (numToLand > 0) {
					grid[target].type = SlotType.NUMBER;
					grid[target].value = numbers.GetNext(); 
					// In multiplayer a dealt 3 is replaced by a 1 or a 2, because Range's integer
					// upper bound of 3 is exclusive.
					if (settings.multiplayer && grid[target].value == 3) {
						grid[target].value = UnityEngine.Random.Range(1,3);
					}
					numToLand --;
				}
				
				Tile tile = Threes.SpawnTile();
				tile.SetSlot(grid[target],0,SlotType.EMPTY);
				tile.GotoCoords(TwoDeeCur(rand));
				tile.AppearDelay(landNum*0.025f);
				
				landNum ++;
			}
			
			
			VoRemember.onlyLocalSave = true;
			VoRemember.Int("EndGameState",0);
			VoRemember.onlyLocalSave = false;
			
			// Per-game counters for a fresh board. EndGameState 0 written above marks the game as
			// still in play.
			movesLeft = settings.kMaxMoves;
			powerupDelay = settings.kPowerupDelayInit;
			numMoves = 0;
			doSpawn = true;
			
			noGold = false;
			
			RecountScore();
			PredictFuture(-1);
			AllowPause(true);
			
			if (FreeLogic.IsFree())
				FreeLogic.ModPlays(-1);
		}
		
		VoSingleton<EmotionCore>.I.Reset();
		
		refreshTiles = true;
		
		doSpawn = true;
		canMove = true;
		noGold = false;
		curScore = null;
		
		hinting = false;
		// Update shows a hint once Time.time - lastHintTime reaches hintDelay. With hintDelay 30,
		// this value makes a hint due as soon as Time.time reaches 15.
		lastHintTime = -hintDelay * 0.5f;
		
		RefreshAll();
		
		FindGold();
		
		// Ignores input for half a second so the landing animation can play first.
		StartCoroutine(DelayMove(0.5f));
		
		FreeLogic.returnToMainMenu = false;
		
		// Test mode: each game ends a second after it starts.
		if (kCycleGames) {
			StartCoroutine(QuickCycleGame());
		}
		
	}
	
	/// <summary>
	/// Ends the game without counting as a finished board. EndGamePreCount(false) then plays the
	/// lost screen as usual.
	/// </summary>
	private IEnumerator QuickCycleGame() {
		yield return new WaitForSeconds(1f);
		EndGamePreCount(false);
	}
	
	/// <summary>
	/// Scores a lost board tile by tile. Low cards are flipped, the rest are sorted, stamped and
	/// added with a pause between them. Then the score is reported, record flags and per-rank
	/// record counts are updated, and EndGameState 2 is stored. instant, used when loading,
	/// shortens the waits and mutes the count sounds.
	/// </summary>
	private IEnumerator CountScore(bool instant = false) {
		
		StartCoroutine(DelayMove(0.1f));
		
		// Blocks moves while counting. counting lets a tap in Update speed the count up, and
		// counted makes the next tap end the game.
		canMove = false;
		counting = true;
		score = 0;
		ui.info.text = 0 + string.Empty;
		ui.info.SetColor(PaletteColors.GetColor(ThreesColor.TEXT_SCORE));
		ui.done.SetAlpha(0f);
		counted = true;
		countFaster = false;
		
		// A local that shadows the static highestRank. It holds the board's top rank for this
		// score only.
		int highestRank = -1;
		
		// PICK AND FLIP
		
		Slot[] slots = new Slot[gridLength];
		
		for (int i=0; i<gridLength; i++) {
			
			Slot slot = grid[i];
			
			// Values below 3 are not scored: their tiles are flipped at once and their entries in
			// slots stay null.
			if (slot.value >= 3) {
				slots[i] = slot;
				highestRank = Mathf.Max(highestRank,GetRank(slots[i].value));
			} else {
				Tile tile = slot.tile;
				if (tile != null) {
					tile.Flip(slot.value, true);
				}
				
			}
		}
		
		// SORT
		
		Hack.SortSlots(ref slots);
		
		// COUNT
		
		yield return new WaitForSeconds(instant ? 0.03f : 0.35f);
		// The loop skips the null entries that SortSlots left for unscored cells.
		for (int i=0; i<gridLength; i++) {
			
			if (slots[i] == null) {
				continue;
			}
			
			Tile tile = slots[i].tile;
			
			// The score is 3 raised to the rank. For example, 12 is rank 3 and scores 27.
			int raiseScore = GetScore(slots[i].value);
			int rank = GetRank(slots[i].value);
			
			
			Color highColor = PaletteSwapper.GetCurrentPalette() != PaletteType.Night ? PaletteColors.GetColor(ThreesColor.COLOR_TWO) : PaletteColors.GetColor(ThreesColor.COLOR_GOLD);
			Color lowColor = PaletteSwapper.GetCurrentPalette() == PaletteType.Normal ? PaletteColors.GetColor(ThreesColor.COLOR_GOLD) : Color.white;
			// The stamp is picked by sorted position rather than by cell, and gold tiles get the
			// high colour.
			stamps[i].Go(slots[i].sprite.position - Vector3.forward*100f,rank, tile.isGold ? highColor : lowColor);
			
			score += raiseScore;
			ui.info.text = VoHelp.AddCommas(score) + string.Empty;
			
			// Gold tiles with a supported rank bounce instead of flipping and are queued in
			// newCards.
			if (tile.isGold && rank <= kMaxSupportedTiles) {
				tile.Appear(1f);
				tile.Bounce();
				newCards.Add(tile as AnimTile);
			} else {
				if (!instant) {
					// Sound index min(rank-1, 8), so finalCount needs at least 9 clips.
					VoAudio.Play(sound.finalCount[Mathf.Min(rank-1,8)],1,true);
				}
				tile.Flip(slots[i].value, true);
			}
			
			if (!instant) {
				// After a tap sets countFaster, each tile waits two frames instead of 0.35 s.
				if (!countFaster) {
					yield return new WaitForSeconds(.35f);
				} else {
					yield return 0;
					yield return 0;
				}
			}
		}
		
		// HIGH SCORE
		
		curScore = new Score();
		curScore.score = score;
		curScore.rank = highestRank;
		curScore.values = new int[gridLength];
		for (int i = 0; i < gridLength; i ++) {
			curScore.values[i] = grid[i].value;
		}
		string timeString = VoRemember.String("StartTimestamp");
		// An empty stored timestamp gives the default DateTime.
		curScore.startTimestamp = (timeString.Length == 0) ? new DateTime() : DateTime.FromBinary(Convert.ToInt64(timeString));
		
		GetLeaderboard().ReportScore(curScore);
		
		numRecords = 0;
		
		scoreRecord = false;
		// Compared after ReportScore has been called, against whatever GetHighScore returns at
		// that point.
		if (score > GetLeaderboard().GetHighScore()) {
			scoreRecord = true;
			numRecords ++;
			ui.confetti.Play();
			VoAudio.Play(sound.fanfare,1,true);
		}
		
		// RecordRank rises here too, so a rank first reached on the final board still counts as a
		// record.
		if (highestRank > VoRemember.Int("RecordRank")) {
			rankRecord = true;
			numRecords ++;
			VoRemember.Int("RecordRank",highestRank);
		}
		
		// Checks ranks 1 to 12 against the stored per-rank records. A new record of exactly 1 is
		// stored but not counted in numRecords.
		mostRecords = new int[kMaxSupportedTiles+1];
		for (int i = 1; i <= kMaxSupportedTiles; i ++) {
			int rankCount = CountRanks(i);
			if (rankCount > VoRemember.CryptoInt("RecordMost"+i)) {
				if (rankCount > 1) {
					mostRecords[i] = rankCount;
					numRecords ++;
				}
				VoRemember.CryptoInt("RecordMost"+i,rankCount);
				// Eight or more cards of a rank up to 6 report an achievement keyed "Lock" plus
				// the value, for example "Lock24" for rank 4.
				if (i <= 6 && rankCount >= 8) {
					string key = "Lock"+GetValue(i);
					
					if (BuildManager.type == BuildType.ANDROID || BuildManager.type == BuildType.IOS) {
						GooglePlayData.I.ReportAchievement(key,100);
					} else if (BuildManager.type == BuildType.AMAZON) {
						GameCircleData.I.ReportAchievement(key,100);
					}
				}
			} else {
				mostRecords[i] = 0;
			}
			
			// Each non-zero rank count is also sent as a score to the platform service when the
			// player is signed in.
			if ((BuildManager.type == BuildType.ANDROID || BuildManager.type == BuildType.IOS) && GooglePlayData.I.IsLoggedIn() && rankCount > 0) {
				GooglePlayData.I.EarnScore(rankCount,"MostRank"+i, true);
				GooglePlayData.I.ReportScore(rankCount,"MostRank"+i);
			} else if (BuildManager.type == BuildType.AMAZON) {
				if (GameCircleData.I.IsLoggedIn() && rankCount > 0) {
					GameCircleData.I.EarnScore(rankCount,"MostRank"+i, true);
				}
			}
		}
		
		canMove = true;
		
		VoRemember.onlyLocalSave = true;
		bool autosign = VoRemember.Bool("Autosign") || kCycleGames;
		VoRemember.onlyLocalSave = false;
		
		// Auto-signing with a stored name and no score record skips the name prompt, so the hint
		// text changes to match what ExitGame will do.
		if (autosign && NameMenu.GetName() != string.Empty && !scoreRecord) {
			DoHint(VoSingleton<Localizer>.I.GetTranslation("GameOver_SwipeNoSign"));
		} else {
			DoHint(VoSingleton<Localizer>.I.GetTranslation("GameOver_SwipeSign"));
		}
		
		// EndGameState 2 tells LoadGame the board has already been counted, so it recounts
		// instantly.
		VoRemember.onlyLocalSave = true;
		VoRemember.Int("EndGameState",2);
		VoRemember.onlyLocalSave = false;
		
		counting = false;
		ui.info.text = VoHelp.AddCommas(score) + string.Empty;
		ui.info.forceUpdate = true;
		
	}
	
	public void DoHint(string text = "") {
		StartCoroutine(HintAppear(text));
	}
	
	/// <summary>
	/// Fades the hint in over 0.4 s while sliding it 50 units from the left. It stops early if
	/// HideHint clears hintAppear in the meantime.
	/// </summary>
	private IEnumerator HintAppear(string text) {
		
		lastHintTime = Time.time;
		
		// An empty text rotates through hints, wrapping doHintIndex back to 0 at the end and
		// translating the key it lands on.
		if (text.Length == 0) {
			string next = string.Empty;
			doHintIndex ++;
			if (doHintIndex >= hints.Length) {
				doHintIndex = 0;
			}
			next = hints[doHintIndex];
			text = VoSingleton<Localizer>.I.GetTranslation(next);
		}
		
		hintAppear = true;
		
		ui.swipeText.text = text;
		ui.swipeLocalizedText.SetTranslation(text);
		ui.swipeText.forceUpdate = true;
		
		Vector3 startPos = ui.swipeTrans.position;
		ui.swipeText.SetAlpha(0);
		
		float time = 0;
		while (time < 0.4f) {
			hinting = true;
			time += Time.deltaTime;
			float p = VoHelp.SmoothOut(Mathf.Clamp01(time/0.4f));
			ui.swipeText.SetAlpha(p);
			ui.swipeTrans.position = Vector3.Lerp(startPos - Vector3.right * 50,startPos,p);
			yield return null;
			// hinting stays true while the fade runs and is cleared on both ways out.
			if (!hintAppear) {
				hinting = false;
				yield break;
			}
		}
		
		hinting = false;
	}
	
	public void HideHint() {
		StartCoroutine(HideHintCo());
	}
	
	/// <summary>
	/// Fades the hint out from its current alpha over 0.4 s. It gives up if a new hint starts
	/// meanwhile, since that sets hintAppear again.
	/// </summary>
	private IEnumerator HideHintCo() {
		
		hintAppear = false;
		
		float startAlpha = ui.swipeText.colors[0].a;
		
		float time = 0;
		while (time < 0.4f) {
			hinting = true;
			time += Time.deltaTime;
			float p = VoHelp.SmoothOut(Mathf.Clamp01(time/0.4f));
			ui.swipeText.SetAlpha(Mathf.Lerp(startAlpha,0,p));
			yield return null;
			if (hintAppear) {
				hinting = false;
				yield break;
			}
		}
		
		hinting = false;
	}
	
	/// <summary>
	/// Seconds between automatic hints while playing.
	/// </summary>
	public float hintDelay = 30;
	private float lastHintTime = 0;
	public string[] hints;
	/// <summary>
	/// Starts at -1 so the first rotating hint is hints[0].
	/// </summary>
	private int doHintIndex = -1;
	
	/// <summary>
	/// Set by HintAppear and cleared by HideHintCo. Each one watches it to cancel the other's fade.
	/// </summary>
	private bool hintAppear = false;
	
	/// <summary>
	/// Raises the static highestRank from cells with value 3 or more. It returns true only when the
	/// rank rose, which Update treats as a new card.
	/// </summary>
	private bool FindHighestRank() {
		int original = highestRank;
		for (int i = 0; i < gridLength; i ++) {
			Slot slot = grid[i];
			if (slot.value >= 3) {
				highestRank = Mathf.Max(GetRank(slot.value),highestRank);
			}
		}
		
		return highestRank > original;
	}
	
	/// <summary>
	/// Sums 3^rank over every cell with value 3 or more. This is the same formula CountScore uses,
	/// without the animation.
	/// </summary>
	public void RecountScore() {
		score = 0;
		for (int i=0; i<gridLength; i++) {
			
			Slot slot = grid[i];
			
			if (slot.value >= 3) {
				score += GetScore(slot.value);
			}
		
		}
	}
	
	private void EndGame() {
		ExitGame(false);
	}
	
	/// <summary>
	/// pause true saves and clears the board so it can be resumed later. false finishes a counted
	/// game: stamps fade, game counters rise, and the score is either submitted at once or the name
	/// prompt opens.
	/// </summary>
	public void ExitGame(bool pause) {
		
		state = GameState.MENU;
		ShowGrid(false);
		ending.Unready();
		ui.midMenu.HideBar();
		
		// Only the first gridLength slots are cleared here. StartGame clears all 16 later anyway.
		if (pause) {
			SaveGame();
			for (int i = 0; i < gridLength; i ++) {
				grid[i].Clear(true);
			}
		} else {
			for (int i = 0; i < gridLength; i ++) {
				stamps[i].Fade();
			}
			ui.confetti.Stop();
			numGames ++;
			VoRemember.Int("GamesSinceTutorial",VoRemember.Int("GamesSinceTutorial")+1);
			
			VoRemember.onlyLocalSave = true;
			VoRemember.Int("GamesSinceUpdate",VoRemember.Int("GamesSinceUpdate")+1);
			bool autosign = VoRemember.Bool("Autosign") || kCycleGames;
			VoRemember.onlyLocalSave = false;
			
			VoInput.ConsumeAll();
			
			
			// Same test as at the end of CountScore, so the hint shown there matches the path
			// taken here.
			if (autosign && NameMenu.GetName() != string.Empty && !scoreRecord) {
				SaveScore();
				
				VoSingleton<Loader>.I.WaitForAsyncLoad("x2Menus",delegate {
					MoreMasterMenu.Load().Activate(ui.midMenu);
				});
			} else {
				NameMenu.Load();
				ui.namePlaque.Activate(null);
			}
			
		}
	}
	
	/// <summary>
	/// Names curScore, records stats and adds it to the leaderboard. Then it finds its index by
	/// reference among the sorted scores and marks the saved game as finished.
	/// </summary>
	public static void SaveScore() {
		
		curScoreIndex = -1;
		curScore.name = NameMenu.GetName();
		// The name is cut to Score.kMaxNameLength characters.
		curScore.name = curScore.name.Substring(0,Mathf.Min(curScore.name.Length,Score.kMaxNameLength));
		
		VoBinding.Checkpoint("Gameflow","Scored Game");
		VoBinding.Checkpoint("Skillflow","Game End Tile",string.Empty,GetValue(curScore.rank));
		VoBinding.Checkpoint("Skillflow","Game Score",string.Empty,curScore.score);
		
		Stats.RecordGame();
		
		bool added = GetLeaderboard().AddScore(curScore);
		SetInProgress(false);
		I.triangulous.Activate();
		
		// curScoreIndex stays -1 when the leaderboard did not take the score.
		if (added) {
			Score[] sorted = GetLeaderboard().GetScores();
			for (int i = 0; i < sorted.Length; i ++) {
				if (sorted[i] == curScore) {
					curScoreIndex = i;
					break;
				}
			}
		}
		
		if (BuildManager.type == BuildType.IOS || BuildManager.type == BuildType.ANDROID) {
			GooglePlayData.I.SaveState(true);
		}
		
	}
	
	/// <summary>
	/// true shows the mid-game menu, false hides only its bar.
	/// </summary>
	public void AllowPause(bool allow) {
		if (allow) {
			ui.midMenu.Activate(null);
		} else {
			ui.midMenu.HideBar();
		}
	}
	
	/// <summary>
	/// Runs once per frame. It rebuilds card lists, then handles input by state: HOLD returns, LOST
	/// advances the score count, and PLAYING shows hints. Then it builds a drag preview or commits
	/// a move and does all the follow-up: merging, spawning, records, end test and saving.
	/// </summary>
	private void Update() {
		
		// randomCards is rebuilt only when tiles were handed out or gold cards were queued.
		if (newCards.Count > 0 || refreshTiles) {
			randomCards.Clear();
			for (int i = 0; i < gridLength; i ++) {
				Slot slot = grid[i];
				if (slot.value < 3) {
					continue;
				}
				randomCards.Add(slot.tile as AnimTile);
			}
			randomCards.Shuffle();
			refreshTiles = false;
		}
		
		// Cleared every frame, so additions from CountScore only trigger the next rebuild.
		newCards.Clear();
		
		// Reset every frame and set again only by a move that squished a nope tile.
		didNope = false;
		
		// BOARD INPUT
		
		if (state == GameState.HOLD) {
			// HOLD freezes both input and preview.
			return;
		} else if (state == GameState.LOST) {
			
			// On a lost board, any tap, key or flick advances: the first one starts the count, a
			// tap during counting speeds it up, and one after counting leaves the game.
			bool doSkip = VoInput.GetTaps().Count() > 0 || kCycleGames || Input.anyKeyDown;
			
			TouchArray flicks = VoInput.GetFlicks();
			int numFlicks = flicks.Count();
			if (numFlicks > 0) {
				Flick flick = flicks.Get(0) as Flick;
				// A flick sets lastMoveDir along its dominant axis.
				if (Mathf.Abs(flick.dir.x) > Mathf.Abs(flick.dir.y)) {
					lastMoveDir = new Vector2(Mathf.Sign(flick.dir.x),0);
				} else {
					lastMoveDir = new Vector2(0,Mathf.Sign(flick.dir.y));
				}
				doSkip = true;
			} else if (doSkip && lastMoveDir == Vector2.zero) {
				// A tap with no earlier direction defaults to up.
				lastMoveDir = Vector2.up;
			}
			
			// moveDelay stops one gesture from both starting the count and skipping it.
			if (doSkip && !moveDelay) {
				if (counting) {
					countFaster = true;
				} else if (!counted) {
					StartCoroutine(CountScore());
				} else {
					// Restores the configured board size before leaving.
					SetGridSize(settings.kStartSize);
					EndGame();
				}
			}
		} else if (state == GameState.PLAYING) {
			
			// Clears the score line while playing. It is filled again when counting.
			ui.info.text = string.Empty;
			
			// Grows the next-card preview while a drag deep enough to commit would change the
			// grid.
			float targetScale = previewP * tweaks.slideMod > 0.3f && saveResult.changedGrid ? 1.2f : 1f;
			previewScale = Mathf.Lerp(previewScale, targetScale, Time.deltaTime * 10f);
			for (int i = 0; i < 3; i ++) {
				ui.futureCards[i].transform.localScale = previewScale * Vector3.one;
			}
			
			// A hint is due after hintDelay seconds on a full board, with moves allowed and no
			// tutorial running.
			if (Time.time - lastHintTime >= hintDelay && !shortBoard && canMove && !Tutorial.IsActive()) {
				if (ui.newCardMenu == null || !ui.newCardMenu.activated) {
					// New players, meaning fewer than three games since the tutorial or a record
					// rank below 5, get rotating hints once the tutorial is done. Other players
					// get no hint unless the build variant is PIRATE.
					if (VoRemember.Int("GamesSinceTutorial") < 3 || VoRemember.Int("RecordRank") < 5) {
						if (completedTutorial) {
							DoHint(string.Empty);
						}
						if (BuildManager.variant == BuildVariant.PIRATE) {
							ui.swipeText.ManualUpdate();
							ui.swipeText.SetColor(colors.textColor);
						}
					} else if (BuildManager.variant == BuildVariant.PIRATE) {
						DoHint(VoSingleton<Localizer>.I.GetTranslation("Piracy_WarningText"));
						ui.swipeText.ManualUpdate();
						ui.swipeText.SetColor(colors.twoColor);
					}
				}
			}
		}
		
		// LOST falls through to here so flicks are read below, but it returns before any move is
		// made.
		if (state == GameState.MENU) {
			return;
		}
		
		Vector2 dir = new Vector2(0,0);

		bool didMove = false;
		
		// Reports any non-empty slot that has no tile.
		for (int i = 0; i < kMaxGridLength; i ++) {
			if (grid[i].type != SlotType.EMPTY && grid[i].tile == null) {
				Debug.Log("TILE NOT FOUND: "+grid[i].coords);
			}
		}
		
		// While input is blocked, only a rigged preview keeps going.
		if (!canMove || moveDelay) {
			if (rigPreview < 0) {
				return;
			}
		}
		
		// When haveset ends up true, flicks are ignored this frame.
		bool haveset = tempDisableFlick;
		
		if (!didMove & canMove) {
			
			// A local that shadows the field. It means the current touch has moved.
			bool sliding = false;
			Vector2 slide = Vector2.zero;
			TouchArray slides = VoInput.GetSlides();
			if (slides.Count() > 0) {
				Slide aSlide = slides.Get(0) as Slide;
				sliding = aSlide.moved;
				// Converts the drag into slot units. For example, 42 px to the right on an 84 px
				// slot is 0.5.
				slide = VoInput.WorldPos(aSlide.curPos)-VoInput.WorldPos(aSlide.startPos);
				slide.x /= kSlotWidth;
				slide.y /= kSlotHeight;
				if (fleeBoard) {
					slide.x /= gridSize;
				}
				if (fleeBoard) {
					slide.y /= gridSize;
				}
			}
			
			// At the start of a drag, the axis with the larger movement wins and the other axis is
			// zeroed. That locks the direction for the rest of the drag.
			if (sliding) {
				if (!this.sliding) {
					if (Mathf.Abs(slide[0]) > Mathf.Abs(slide[1])) {
						previewX = slide[0];
						previewY = 0;
					} else {
						previewX = 0;
						previewY = slide[1];
					}
				}
				
				// Only the locked axis follows the finger. It is clamped to its starting side,
				// 0.001 to 1 or -1 to -0.001, so the drag cannot reverse. Keeping it off zero also
				// keeps its Mathf.Sign, because Mathf.Sign(0) is 1.
				bool xish;
				if (Mathf.Abs(previewX) > Mathf.Abs(previewY)) {
					xish = previewX > 0;
					previewX = slide[0];
					previewX = Mathf.Clamp(previewX, xish ? 0.001f : -1, xish ? 1 : -0.001f);
				} else {
					xish = previewY > 0;
					previewY = slide[1];
					previewY = Mathf.Clamp(previewY, xish ? 0.001f : -1, xish ? 1 : -0.001f);
				}
				
				if (sliding) {
					this.sliding = true;
				}
				
			} else {
				
				// On release, the drag commits if the previous frame's previewP times slideMod was
				// above 0.3. The direction is the sign of the larger preview axis.
				if (this.sliding && previewP * tweaks.slideMod > 0.3) {
					if (Mathf.Abs(previewX) > Mathf.Abs(previewY)) {
						dir = new Vector2(Mathf.Sign(previewX),0);
					} else {
						dir = new Vector2(0,Mathf.Sign(previewY));
					}
					didMove = true;
				}
				
				if (!didMove) {
					// An uncommitted preview eases back to zero at a rate of 20 per second.
					previewX = Mathf.Lerp(previewX, 0, Time.deltaTime*20f);
					previewY = Mathf.Lerp(previewY, 0, Time.deltaTime*20f);
				}
				
				// A drag that just ended suppresses flicks in the same frame, so the release is
				// not read twice.
				if (this.sliding) {
					haveset = true;
				}
				
				this.sliding = false;
			}
			
			if (!didMove) {
				// Arrow keys give a move with no preview.
				if (Input.GetKeyDown("left")) {
					dir[0] = -1;
					didMove = true;
				} else if (Input.GetKeyDown("right")) {
					dir[0] = 1;
					didMove = true;
				} else if (Input.GetKeyDown("up")) {
					dir[1] = 1;
					didMove = true;
				} else if (Input.GetKeyDown("down")) {
					dir[1] = -1;
					didMove = true;
				}
			}
		}
		
		// A drag deeper than 0.4 after slideMod also blocks flicks.
		haveset = haveset || previewP*tweaks.slideMod > 0.4f;
		
		TouchArray flickGestures = VoInput.GetFlicks();
		// A flick counts only when one component is above 0.8, which selects its axis.
		if (!haveset && flickGestures.Count() > 0) {
			Flick firstFlick = flickGestures.Get(0) as Flick;
			Vector2 flickMove = Vector2.zero;
			// Flicks near a diagonal give no move.
			if (Mathf.Abs(firstFlick.dir[0]) > 0.8f) {
				flickMove = new Vector2(Mathf.Sign(firstFlick.dir[0]),0f);
			} else if (Mathf.Abs(firstFlick.dir[1]) > 0.8f) {
				flickMove = new Vector2(0f,Mathf.Sign(firstFlick.dir[1]));
			}
			
			if (flickMove != Vector2.zero) {
				// A flick on release moves only if its signs match the preview on both axes, with
				// Mathf.Sign(0) being 1. For example, with previewX -0.2 and previewY 0, a left
				// flick (-1,0) matches -1 = -1 and 1 = 1, so it moves.
				if (firstFlick.onRelease) {
					didMove = Mathf.Sign(flickMove.x) == Mathf.Sign(previewX) && Mathf.Sign(flickMove.y) == Mathf.Sign(previewY);
					dir = flickMove;
				} else {
					// A flick before release can only cancel a move whose signs it contradicts.
					didMove = didMove && Mathf.Sign(flickMove.x) == Mathf.Sign(previewX) && Mathf.Sign(flickMove.y) == Mathf.Sign(previewY);
				}
			}
		}
		
		// A rigged preview pins the drag to the right and forbids the move.
		if (rigPreview >= 0) {
			previewX = rigPreview;
			previewY = 0;
			didMove = false;
		}
		
		
		if (!didMove && state != GameState.LOST) {
			
			// previewP is the larger drag magnitude, clamped to 0..1, and the direction comes from
			// the larger axis.
			previewP = Mathf.Max(Mathf.Abs(previewX),Mathf.Abs(previewY));
			previewP = Mathf.Clamp01(previewP);
			
			dir = Vector2.zero;
			
			// On a zero drag this picks (0,1), because Mathf.Sign(0) is 1. The tiles are only
			// shifted when previewP is non-zero.
			if (Mathf.Abs(previewX) > Mathf.Abs(previewY)) {
				dir[0] = Mathf.Sign(previewX);
			} else {
				dir[1] = Mathf.Sign(previewY);
			}
			
			// The plan is cached in saveResult and rebuilt only when the direction changes or
			// refreshPreview asks for it.
			if (saveResult == null || saveResult.moveDir != dir || refreshPreview) {
				saveResult = ShiftGrid(grid,dir);
				refreshPreview = false;
			}
			
			if (previewP != 0) {
				EmotionCore.mergeDir = DirToId(dir);
				ShiftResult shift = saveResult;
				
				// Each affected tile is moved partway according to its effect. It walks the
				// effects in reverse of the leading-edge order.
				for (int i = shift.totalSlots-1; i >= 0; i --) {
					SlotEffect effect = shift.slots[i];
					Slot slot = grid[OneDeeMax(effect.coords)];
					AnimTile tile = slot.tile as AnimTile;
					if (tile) {
						tile.Shift(dir,effect.move,previewP * tweaks.slideMod,false);
					}
				}
				
			}
		}
		
		if (didMove) {
			lastMoveDir = dir;
			tempDisableFlick = false;
		}
		
		// The gates below leave only a committed move on a board in play.
		if (state == GameState.LOST)
			return;
		
		if (!canMove) {
			return;
		}
		
		if (!didMove) {
			return;
		}
		
		// Plans again on the live grid, because the preview cache may be stale or null.
		ShiftResult result = ShiftGrid(grid,dir);
		
		Tile[] tiles = new Tile[result.totalSlots];
		
		// Wrapping tiles are copied before ApplyShift clears their slot. They are applied only
		// after every other effect, so their landing cell on the far edge has been vacated first.
		Slot[] wrapped = new Slot[kMaxGridSize];
		SlotEffect[] wrapEffects = new SlotEffect[kMaxGridSize];
		int numWrap = 0;
		
		for (int i = 0; i < result.totalSlots; i ++) {
			SlotEffect effect = result.slots[i];
			tiles[i] = grid[OneDeeMax(effect.coords)].tile;
		}
		
		for (int i = 0; i < result.totalSlots; i ++) {
			
			SlotEffect effect = result.slots[i];
			
			Slot curSlot = grid[OneDeeMax(effect.coords)];
			Slot nextSlot = grid[OneDeeMax(Wrap(effect.coords,dir))];
			
			// Copies the slot data, since the first pass clears curSlot.
			if (effect.move == MoveResult.WRAP) {
				wrapped[numWrap] = new Slot(curSlot);
				wrapEffects[numWrap] = effect;
				numWrap ++;
			}
			
			ApplyShift(effect,curSlot,nextSlot,false);
		}
		
		// Second pass: ApplyShift with wrap true writes each copied wrap into its target.
		for (int i = 0; i < numWrap; i ++) {
			Slot curSlot = wrapped[i];
			Slot nextSlot = grid[OneDeeMax(Wrap(curSlot.coords,dir))];
			ApplyShift(wrapEffects[i],curSlot,nextSlot,true);
		}
		
		// offStart collects the merge targets, whose values now hold the merged results.
		Slot[] offStart = new Slot[gridSize];
		int offNum = 0;
		
		Slot[] didSquish = new Slot[gridLength];
		int squishNum = 0;
		
		// Walks the board from the leading edge backward, the same order ShiftGrid uses.
		int directionX = dir.x == 0 ? 1 : -(int)dir.x;
		int directionY = dir.y == 0 ? 1 : -(int)dir.y;
		
		for (int i = dir.x > 0 ? gridSize-1 : 0; i >= 0 && i < gridSize; i +=directionX) {
			for (int j = dir.y > 0 ? gridSize-1 : 0; j >= 0 && j < gridSize; j +=directionY) {
				
				Slot slot = grid[OneDeeMax(i,j)];
				
				// Affected tiles animate their effect. A tile with no effect plays a squish.
				if (IsEffectedSlot(result,slot)) {
					
					SlotEffect effect = GetEffect(result,slot.coords);
					
					slot.tile.Shift(dir,effect.move,previewP * tweaks.slideMod,true);
					
					// A merge target's slot now holds the result, so it is gathered for
					// lastHighestMerge.
					if (effect.move == MoveResult.MERGE_SQUISH) {
						offStart[offNum] = slot;
						offNum ++;
					}
					
					// A squished tile that still has a neighbour in the move direction and whose
					// value is validNope or twice it counts as a nope.
					if (effect.move == MoveResult.SQUISH && InBounds(new Vector2(i,j) + dir)) {
						
						if (slot.value == validNope) {
							didSquish[squishNum] = slot;
							squishNum ++;
						}
						
						if (slot.value == validNope * 2) {
							didSquish[squishNum] = slot;
							squishNum ++;
						}
					}
					
				} else if (slot.tile) {
					// Tiles the plan did not touch play a squish against their neighbour.
					slot.tile.Shift(dir,MoveResult.SQUISH,previewP * tweaks.slideMod,true);
				}
			}
		}
		
		lastHighestMerge = -1;
		int[] mergeRanks = new int[offNum];
		for (int i = 0; i < offNum; i ++) {
			Slot slot = offStart[i];
			lastHighestMerge = Mathf.Max(lastHighestMerge,GetRank(slot.value));
			// For example, 6 merged with 6 leaves 12 in the target, which is rank 3.
			mergeRanks[i] = GetRank(slot.value);
		}
		
		if (squishNum > 0) {
			didNope = true;
		}
		
		// A rise in highestRank triggers records and the new-card flow. Otherwise the merges play
		// their animation.
		bool newCard = FindHighestRank();
		
		if (newCard) {
			
			// RecordRank is the all-time best rank. A new best reports "Make" plus the value, for
			// example "Make48" for rank 5.
			if (highestRank > VoRemember.Int("RecordRank")) {
				VoRemember.Int("RecordRank",highestRank);
				
				VoBinding.Checkpoint("Progressflow","Reached Rank "+highestRank);
				
				if (highestRank <= kMaxSupportedTiles) {
					// Achievements exist only for supported ranks up to 12.
					string key = "Make"+GetValue(highestRank);
					Debug.Log("Reporting "+key);
					if (BuildManager.type == BuildType.ANDROID || BuildManager.type == BuildType.IOS) {
						GooglePlayData.I.ReportAchievement(key,100);
					} else if (BuildManager.type == BuildType.AMAZON) {
						GameCircleData.I.ReportAchievement(key,100);
					}
				}
				
			}
			
			VoRemember.onlyLocalSave = true;
			// CelebrateRank is a separate local key, so the new-card menu appears once per rank
			// per device. It is skipped on the short board.
			if (highestRank > VoRemember.Int("CelebrateRank")) {
				VoRemember.Int("CelebrateRank",highestRank);
				VoRemember.onlyLocalSave = false;
				if (highestRank <= kMaxSupportedTiles && !shortBoard) {
					HideHint();
					NewCardMenu.HandleUpgrade(highestRank);
				}
			}
			VoRemember.onlyLocalSave = false;
			
		} else {
			
			StartCoroutine(PlayMerge(mergeRanks));
			
		}
		
		// A merge result above rank 12, such as two 6144 cards merging to 12288 (rank 13), stops
		// spawning and moves and locks the ending.
		bool lock6s = lastHighestMerge > kMaxSupportedTiles;
		if (lock6s) {
			doSpawn = false;
			canMove = false;
			ending.LockIn();
		}
		
		// When this move produced the board's top rank, every tile of that rank bounces.
		if (lastHighestMerge == highestRank && highestRank > 1 && !lock6s) {
			
			Slot[] gold = GetGoldSlots();
			
			foreach (Slot goldie in gold) {
				goldie.tile.Bounce();
			}
			
		}
		
		// New tiles only spawn when the board changed. A refused move plays the nope emotion
		// instead.
		if (result.changedGrid) {
			previewScale = 1.4f;
			DoSpawn(result);
			
			if (!lock6s) {
				if (UnityEngine.Random.value < 0.5) {
					VoAudio.Play(sound.spawn,.5f,true);
				} else {
					VoAudio.Play(sound.whiff,.5f,true);
				}
			}
		} else if (doSpawn) {
			// doSpawn is false after a lock, so the nope is not played then.
			VoSingleton<EmotionCore>.I.PlayNope();
		}
		if (!lock6s) {
			// The game ends when none of the four directions would change the grid and no slot is
			// empty.
			bool endGame = true;
			for (int i = 1; i <= 4; i ++) {
				ShiftResult shift = ShiftGrid(grid,IdToDir(i));
				if (shift.changedGrid || shift.emptySlots > 0) {
					endGame = false;
					break;
				}
			}
			
			FindGold();
			
			if (endGame) {
				finishTime = DateTime.Now;
				EndGamePreCount(false);
			} else if (result.changedGrid || (Tutorial.IsActive() && Tutorial.allowNoSpawn)) {
				// numMoves only rises on a move that changed the grid, or in a tutorial that
				// allows moves without spawning. Those moves also predict the next value and save.
				numMoves ++;
				
				if (state != GameState.LOST && !endGame) {
					PredictFuture(-1);	
				}
				
				SaveGame();
			}
		}
		
		// Two 6144 cards on the board get the ending ready.
		int numsix = 0;
		for (int i = 0; i < gridLength; i ++) {
			if (grid[i].value == 6144) {
				numsix ++;
			}
		}
		if (numsix >= 2) {
			ending.GetReady();
		}
		
		// Preview state is cleared and input is paused for 0.1 s after every committed move.
		this.sliding = false;
		saveResult = null;
		previewP = 0f;
		previewX = 0f;
		previewY = 0f;
		StartCoroutine(DelayMove(0.1f));
		
		// Every tenth move writes to storage immediately; pausing and quitting save the others.
		if (numMoves % 10 == 0) {
			// numMoves only rises on counted moves, so a move that does not count, made while
			// numMoves sits on a multiple of ten, also writes.
			SaveGameForReal();
		}
	}
	
	/// <summary>
	/// Places futureValue, or a powerup, on a random slot of the trailing edge. Only lines where
	/// the plan moved a tile are used when a shift is passed. It returns whether anything spawned,
	/// and does nothing while doSpawn is false.
	/// </summary>
	public bool DoSpawn(ShiftResult shift = null) {
		
		bool didSpawn = false;
		Vector3 lastDir = (Vector3)lastMoveDir;
		if (doSpawn) {
			Slot[] empties = GetEmptySlots();
			int emptyNum = empties.Length;
			
			// Moving up spawns in row 0, and moving right spawns in column 0.
			Slot[] spawns = GetSpawnSlots(lastDir,shift);
			int spawnNum = spawns.Length;
			
			Slot[] powers = GetSlotsOfType(SlotType.POWERUP);
			int powerNum = powers.Length;
			
			int did = 0;
			int edge = DirToId(lastDir) - 1;
			
			// Stops at spawnAmount, or earlier when there are fewer empty slots or fewer edge
			// slots. An occupied pick is retried without counting.
			while (did < spawnAmount && did < emptyNum && did < spawnNum) {
				Slot eSlot = spawns[UnityEngine.Random.Range(0,spawnNum)];
				if (eSlot.type != SlotType.EMPTY) {
					edge ++;
					if (edge >= gridSize) {
						edge = 0;
					}
					continue;
				}
				
				// A powerup slot is stored with the value 3.
				if (settings.spawnPowerups && powerupDelay <= 0) {
					eSlot.type = SlotType.POWERUP;
					eSlot.value = 3;
					powerupDelay = settings.kPowerupDelay;
				} else {
					int number = futureValue;
					// A predicted value above 3 is spread over a rank range. For example, 48 is
					// rank 5, so with demotion 3 the range is ranks 3 to 5: 12, 24 or 48.
					if (number > 3) {
						int rank = GetRank(number);
						int minRank = Mathf.Max(2,rank-settings.kSpecialDemotion+1);
						number = GetValue(UnityEngine.Random.Range(minRank,rank+1));
					}
					eSlot.type = SlotType.NUMBER;
					// SPAWNHACK overrides the value but still uses this branch's powerup counting.
					eSlot.value = SPAWNHACK > 0 ? GetValue(SPAWNHACK) : number;
					// With two or more powerups on the board, the countdown pauses.
					if (powerNum < 2) {
						powerupDelay --;
					}
					
				}
				
				did ++;
				didSpawn = true;
				
				Tile tile = Threes.SpawnTile();
				tile.SetSlot(eSlot,0,SlotType.EMPTY);
				tile.GotoCoords(eSlot.coords);
				tile.Spawn(lastDir, false);
				eSlot.tile = tile;
			}
		
		}
		
		return didSpawn;
		
	}
	
	/// <summary>
	/// Switches to LOST, resets counting and shows the game-over title. justLoaded hides the menu
	/// at once. Then it fades the title in and stores EndGameState 1, so a loaded game replays this
	/// screen before counting.
	/// </summary>
	public void EndGamePreCount(bool justLoaded = false) {
		state = GameState.LOST;
		counted = false;

		// Hides the mid-game menu quickly when restoring, and with an animation otherwise.
		if (!justLoaded) {
			ui.midMenu.Flee();
		} else {
			ui.midMenu.QuickFlee();
		}
		
		ui.info.text = string.Empty;
		ui.info.forceUpdate = true;
		ui.doneLocalizedText.SetTranslation("GameOver_Title");
		
		// Eight or more cards of one rank from 1 to 6 give a lock. Those tiles turn gold, and the
		// title names that value.
		for (int i = 1; i <= 6; i ++) {
			int count = CountRanks(i);
			if (count >= 8) {
				for (int j = 0; j < gridLength; j ++) {
					grid[j].tile.rank = GetRank(grid[j].value);
					// Every cell's tile is marked gold only when its rank matches the lock rank.
					grid[j].tile.MakeGold(grid[j].tile.rank == i, true);
				}
				ui.confetti.Play();
				VoAudio.Play(sound.fanfare,1f,true);
				switch (i) {
				case 1:
					ui.done.text = "THREELOCK!";
					break;
				case 2:
					ui.done.text = "SIXLOCK!";
					break;
				case 3:
					ui.done.text = "TWELVELOCK!";
					break;
				case 4:
					ui.done.text = "TWENTY-FOURLOCK!";
					break;
				case 5:
					ui.done.text = "FORTY-EIGHTLOCK!";
					break;
				case 6:
					ui.done.text = "NINETY-SIXLOCK!";
					break;
				}
				// Only the lowest qualifying rank is celebrated.
				break;
			}
		}
		
		StartCoroutine(StopGame());
		DoHint(VoSingleton<Localizer>.I.GetTranslation("GameOver_SwipeScore"));
		
		VoRemember.onlyLocalSave = true;
		// EndGameState 1 means lost but not yet counted.
		VoRemember.Int("EndGameState",1);
		VoRemember.onlyLocalSave = false;
	}
	
	private bool counting = false;
	private bool counted = false;
	private bool countFaster = false;
	
	/// <summary>
	/// Blocks moves for t seconds.
	/// </summary>
	private IEnumerator DelayMove(float t = 0.1f) {
		moveDelay = true;
		yield return new WaitForSeconds(t);
		moveDelay = false;
	}
	
	/// <summary>
	/// abilityToSave drops by one for t seconds. Overlapping calls stack.
	/// </summary>
	private IEnumerator DelaySave(float t = 0.1f) {
		abilityToSave --;
		yield return new WaitForSeconds(t);
		abilityToSave ++;
	}
	
	/// <summary>
	/// After 0.25 s, fades the game-over title in over 0.5 s. It hides the title again as soon as
	/// counting starts.
	/// </summary>
	private IEnumerator StopGame() {
		ui.done.SetAlpha(0);
		yield return new WaitForSeconds(0.25f);
		float fadeTime = 0.5f;
		float t = 0;
		while (t < fadeTime) {
			t += Time.deltaTime;
			float p = Mathf.Clamp01(t/fadeTime);
			ui.done.SetAlpha(p);
			yield return null;
			// Checked after each frame, so starting a count cancels the fade.
			if (counting)
			{
				ui.done.SetAlpha(0);
				yield break;
			}
		}
	}

	private Slot[] GetEmptySlots() {
		return GetSlotsOfType(SlotType.EMPTY);
	}
	
	/// <summary>
	/// Collects the in-bounds-sized square of cells, gridSize by gridSize, whose type matches, in
	/// column order.
	/// </summary>
	private Slot[] GetSlotsOfType(SlotType type) {

		int idsNum = 0;
		Vector2[] ids = new Vector2[gridLength];
		
		for (int i=0; i<gridSize; i++) {
			for (int j=0; j<gridSize; j++) {
				if (grid[OneDeeMax(i,j)].type == type) {
					ids[idsNum].x = i;
					ids[idsNum].y = j;
					idsNum ++;
				}
			}
		}
		
		Slot[] res = new Slot[idsNum];
		for (int i=0; i<idsNum; i++) {
			res[i] = grid[OneDeeMax(ids[i])];
		}

		return res;
	}
	
	/// <summary>
	/// Cells whose rank equals the board's highest. GetRank(0) is 0, so on a board of only low or
	/// empty cells every rank-0 cell matches.
	/// </summary>
	private Slot[] GetGoldSlots() {
		int rank = GetHighestRank();
		int idsNum = 0;
		Vector2[] ids = new Vector2[gridLength];
		for (int i=0; i<gridSize; i++) {
			for (int j=0; j<gridSize; j++) {
				if (GetRank(grid[OneDeeMax(i,j)].value) == rank) {
					ids[idsNum].x = i;
					ids[idsNum].y = j;
					idsNum ++;
				}
			}
		}
		
		Slot[] res = new Slot[idsNum];
		for (int i=0; i<idsNum; i++) {
			res[i] = grid[OneDeeMax(ids[i])];
		}

		return res;
	}
	
	/// <summary>
	/// Lists the cells on the edge opposite moveDir. When a shift is given, only lines containing a
	/// moving effect are kept, so spawns appear only where tiles actually slid.
	/// </summary>
	private Slot[] GetSpawnSlots(Vector2 moveDir, ShiftResult shift = null) {
		
		int idsNum = 0;
		Vector2[] ids = new Vector2[gridLength];
		
		// A vertical move: moving up (y > 0) uses row 0, and moving down uses row gridSize-1.
		if (Mathf.Abs(moveDir.x) <= 0) {
			int y = moveDir.y > 0 ? 0 : gridSize-1;
			for (int x = 0; x < gridSize; x ++) {
				// The whole column is scanned for a slot whose planned effect moves.
				if (shift != null) {
					bool found = false;
					for (int y2 = 0; y2 < gridSize; y2 ++) {
						if (IsEffectedAndMoving(shift,GetSlot(x,y2))) {
							found = true;
							break;
						}
					}
					if (!found) {
						continue;
					}
				}
				ids[idsNum].x = x;
				ids[idsNum].y = y;
				idsNum ++;
			}
		} else {
			// A horizontal move: moving right uses column 0, and moving left uses column
			// gridSize-1.
			int x = moveDir.x > 0 ? 0 : gridSize-1;
			for (int y = 0; y < gridSize; y ++) {
				if (shift != null) {
					bool found = false;
					for (int x2 = 0; x2 < gridSize; x2 ++) {
						if (IsEffectedAndMoving(shift,GetSlot(x2,y))) {
							found = true;
							break;
						}
					}
					if (!found) {
						continue;
					}
				}
				ids[idsNum].x = x;
				ids[idsNum].y = y;
				idsNum ++;
			}
		}
		
		Slot[] res = new Slot[idsNum];
		for (int i=0; i<idsNum; i++) {
			res[i] = grid[OneDeeMax(ids[i])];
		}

		return res;
	}
	
	private void RefreshAll() {
		for (int i=0; i<gridLength; i++) {
			
			Tile tile = grid[i].tile;
			
			if (tile) {
				tile.Refresh();
			}
		}
	}
	
	/// <summary>
	/// Writes one planned effect into the live grid. SHRINK and EXIT empty the cell. SHIFT,
	/// MERGE_SHIFT and WRAP carry the value into nextSlot, either into an empty cell or merging
	/// with it, and clear curSlot. SQUISH and MERGE_SQUISH leave the cell alone. It returns true
	/// only on a merge.
	/// </summary>
	private bool ApplyShift(SlotEffect effect, Slot curSlot, Slot nextSlot, bool wrap) {
		
		bool mergedNow = false;
		
		// SHRINK and EXIT remove the card from the board.
		if (effect.move == MoveResult.SHRINK) {
			curSlot.Clear(false);
			return false;
		}
		if (effect.move == MoveResult.EXIT) {
			curSlot.Clear(false);
			return false;
		}
		
		if (effect.move == MoveResult.SHIFT || effect.move == MoveResult.MERGE_SHIFT || effect.move == MoveResult.WRAP) {
			
			// On the first pass a WRAP only clears its source. The copy taken in Update lands on
			// the second pass, once wrap is true.
			if (effect.move != MoveResult.WRAP || wrap) {
				
				// Shift/Merge
				if (nextSlot.type == SlotType.EMPTY) {
					
					// Moving into an empty cell takes the type as well as the value.
					nextSlot.type = curSlot.type;
					nextSlot.value = curSlot.value;
					
				} else if (Slot.CanMerge(curSlot,nextSlot)) {
					
					// Two values of 3 or more add up, for example 6+6 gives 12. Any other
					// mergeable pair, such as 1 and 2, gives 3.
					nextSlot.value = (nextSlot.value >= 3 && curSlot.value >= 3) ? nextSlot.value + curSlot.value : 3;
					
					mergedNow = true;
					
				} else {
					
					Debug.LogError("SOMETHING WENT WRONG: "+curSlot.type+"->"+nextSlot.type);
					
				}
				
			}
			// The source is cleared even when the merge test fails.
			curSlot.Clear(false);
		}
		
		return mergedNow;
		
	}
	
	/// <summary>
	/// Finds the highest value among cells that pass IsThree and are 3 or more. Every such cell is
	/// flagged gold, but only the tiles holding that top value get the gold look. It returns 0 when
	/// none qualify.
	/// </summary>
	public int FindGold() {
		int highestValue = 0;
		for (int i = 0; i < gridLength; i ++) {
			Slot slot = grid[i];
			
			if (slot.IsThree() && slot.value >= 3) {
				highestValue = Mathf.Max(highestValue,slot.value);
			}
		}
		for (int i = 0; i < gridLength; i ++) {
			Slot slot = grid[i];
			// The gold look is also withheld while disableGold is set.
			slot.gold = slot.IsThree() && slot.value >= 3;
			
			if(slot.gold)
				slot.tile.MakeGold(slot.value == highestValue && !disableGold, false);
		}
		
		return highestValue;
	}
	
	public int GetHighestRank() {
		int rank = 0;
		for (int i = 0; i < gridLength; i ++) {
			Slot slot = grid[i];
			rank = Mathf.Max(rank,GetRank(slot.value));
		}
		return rank;
	}
	
	/// <summary>
	/// Pins the drag preview to p to the right. Update keeps applying it and refuses moves until
	/// UnrigPreview.
	/// </summary>
	public void RigPreview(float p) {
		rigPreview = p;
		previewX = p;
		previewY = 0;
	}
	
	/// <summary>
	/// Keeps the rigged value as previewP, and leaves previewX at it.
	/// </summary>
	public void UnrigPreview() {
		previewP = rigPreview;
		rigPreview = -1;
	}
	
	/// <summary>
	/// Hides or shows the slot sprites of rows 1 to gridSize-2. It also sets the flag that makes
	/// InBounds skip those rows.
	/// </summary>
	public void DisableCenter(bool disable) {
		disableCenter = disable;
		for (int x = 0; x < gridSize; x ++) {
			for (int y = 1; y < gridSize-1; y ++) {
				TwoDeeSprite sprite = GetSlot(x,y).twodee;
				sprite.color = disable ? Color.clear : Color.white;
				sprite.Commit();
			}
		}
	}
	
	private void AddPoints(int amnt, Vector2 pos, float scale = 0) {
		score += amnt;
	}
	
	private void ShowGrid(bool show) {
		for (int i = 0; i < gridLength; i ++) {
			Slot slot = grid[i];
			slot.sprite.gameObject.SetActive(show);
		}
	}
	
	/// <summary>
	/// Chooses the next spawn value, stores it under "NextValue" and updates the preview cards. A
	/// riggedValue above zero is used as given. Nothing happens when spawning is off or the game is
	/// lost.
	/// </summary>
	public void PredictFuture(int riggedValue = -1) {
		
		if (!doSpawn) {
			return;
		}
		
		if (state == GameState.LOST) {
			return;
		}
		
		// Drawing from GetNextValue advances the numbers or special list.
		futureValue = riggedValue <= 0 ? GetNextValue() : riggedValue;
		
		VoRemember.onlyLocalSave = true;
		VoRemember.CryptoInt("NextValue",futureValue);
		VoRemember.onlyLocalSave = false;
		
		// Values up to 3 show one plain card picked by its value.
		if (futureValue <= 3) {
			ui.futureNumber[0].visible = false;
			ui.futureSprite[0].SetTexture("threes_pre_"+futureValue);
			ui.futureCards[0].transform.localPosition = new Vector3(0,-50,1);
			ui.futureCards[0].SetActive(true);
			ui.futureCards[1].SetActive(false);
			ui.futureCards[2].SetActive(false);
		} else {
			
			ui.futureSprite[0].SetTexture("threes_pre_3");
			ui.futureNumber[0].visible = true;
			int rank = GetRank(futureValue);
			// Larger values show up to three cards. For example, 48 is rank 5, so three cards sit
			// at x 70, 0 and -70 with face indices 4, 3 and 2. The value 6 is rank 2, so one card
			// sits at x 0.
			int show = Mathf.Min(rank-1,3);
			for (int i = 0; i < 3; i ++) {
				ui.futureCards[i].SetActive(i < show);
				ui.futureCards[i].transform.localPosition = new Vector3(35*(show-1)-70*i,-50,0);
				// The face index is clamped to 1..11.
				FaceLayout.FaceData face = VoSingleton<FaceLayout>.I.data[Mathf.Clamp(rank - 1 - i,1,kMaxSupportedTiles-1)];
				ui.futureNumber[i].SetTexture(face.num.sprite);
			}
		}
	}
		
	/// <summary>
	/// Usually the next entry from numbers. After 21 moves, drawing a 1 from special gives a bonus
	/// based on the highest rank minus kSpecialDemotion.
	/// </summary>
	private int GetNextValue() {
		if (numMoves > 21 && special.GetNext() == 1) {
			// For example, with demotion 3, a highest rank of 7 gives newHigh 4, so 24 always.
			// Rank 9 gives a random rank from 4 to 6: 24, 48 or 96. A newHigh of 2 or 3 gives
			// exactly 6 or 12.
			int newHigh = Mathf.Max(GetHighestRank() - settings.kSpecialDemotion,0);
			if (newHigh < 2) {
				return numbers.GetNext();
			} else if (newHigh < 4) {
				return GetValue(newHigh);
			} else {
				return GetValue(UnityEngine.Random.Range(4,newHigh+1));
			}
		}
		return numbers.GetNext();
	}
	
	/// <summary>
	/// Plans a whole-board move. Every cell becomes a pusher, ordered from the leading edge
	/// backward, so tiles in front are decided before the tiles behind them.
	/// </summary>
	private ShiftResult ShiftGrid(Slot[] grid, Vector2 moveDir) {
		
		Vector2[] pushers = new Vector2[gridLength];
		int pushedNum = 0;
		
		int directionX = moveDir.x == 0 ? 1 : -(int)moveDir.x;
		int directionY = moveDir.y == 0 ? 1 : -(int)moveDir.y;
		
		// For a move right, x runs from gridSize-1 down to 0, and y runs upward on either
		// horizontal move.
		for (int i = moveDir.x > 0 ? gridSize-1 : 0; i >= 0 && i < gridSize; i +=directionX) {
			for (int j = moveDir.y > 0 ? gridSize-1 : 0; j >= 0 && j < gridSize; j +=directionY) {
				pushers[pushedNum] = grid[OneDeeMax(i,j)].coords;
				pushedNum ++;
			}
		}
		
		return ShiftGrid(grid,moveDir,pushers);
		
	}
	
	private ShiftResult ShiftGrid(Slot[] grid, Vector2 moveDir, Vector2 pusher) {
		
		Vector2[] pushers = new Vector2[1];
		pushers[0] = pusher;
		
		return ShiftGrid(grid,moveDir,pushers);
		
	}
	
	/// <summary>
	/// Builds a ShiftResult on scratchGrid. From each pusher it walks forward along moveDir, with
	/// wrapping, collecting a line of tiles. The first matching rule then decides the whole line:
	/// exit, squish at an edge, slide into room, merge, squish against a blocker, or rotate a full
	/// wrapping line.
	/// </summary>
	private ShiftResult ShiftGrid(Slot[] grid, Vector2 moveDir, Vector2[] pushers) {
		
		// RECORD
		
		ShiftResult result = new ShiftResult();
		
		result.moveDir = moveDir;
		result.changedGrid = false;
		// 17 entries, one more than the 16 cells.
		result.slots = new SlotEffect[17];
		result.totalSlots = 0;
		result.emptySlots = 0;
		
		// Each Copy refreshes scratch from the live grid, so earlier plans leave no trace.
		for (int i = 0; i < kMaxGridLength; i ++) {
			scratchGrid[i].Copy(grid[i]);
		}
		
		// A second pass over the same pushers lets a line that squished on the first pass move if
		// room opened behind it. A non-squish effect replaces a squish in EffectSlot.
		for (int p = 0; p < 2; p++) {
			
			for (int i = 0; i < pushers.Length; i++) {
				
				Vector2 coords = pushers[i];
				
				Slot pusher = scratchGrid[OneDeeMax(coords)];
				
				if (pusher.IsEmpty()) {
					continue;
				}
				
				if (!pusher.CanMove()) {
					continue;
				}
				
				// Tiles already planned to move are skipped so they are not planned twice.
				if (IsEffectedAndMoving(result,pusher)) {
					continue;
				}
				
				Vector2 curCoords = coords;
				Vector2[] curLineCoords = new Vector2[gridLength];
				
				#region CHAIN TEST
				
				// curLineCoords holds the line from the pusher to the current cell.
				int lineLen = 1;
				curLineCoords[0] = curCoords;
				while (true) {
					
					Slot curSlot = scratchGrid[OneDeeMax(curCoords)];
					
					Slot nextSlot = scratchGrid[OneDeeMax(Wrap(curCoords,moveDir))];
					
					#region EXIT TEST
					
					// A tile that can exit in this direction leaves. The tiles behind it move up,
					// and one that steps off the board wraps.
					if (curSlot.CanExit(moveDir)) {
						
						for (int j = 0; j < lineLen-1; j ++) {
							bool offBoard = !InBounds(curLineCoords[j] + moveDir);
							int valFound = scratchGrid[OneDeeMax(curLineCoords[j])].value;
							EffectSlot(result,curLineCoords[j],valFound,offBoard ? MoveResult.WRAP : MoveResult.SHIFT);
							if (kVerbose) {
								Debug.Log(p+": SHIFT: "+curLineCoords[j]+", "+offBoard);
							}
						}
						
						EffectSlot(result,curSlot.coords,curSlot.value,MoveResult.EXIT);
						if (kVerbose) {
							Debug.Log(p+": EXIT: "+curSlot.coords);
						}
						break;
					}
					
					#endregion
					
					#region SQUISH TEST
					
					// At the edge, a tile that cannot wrap squishes the whole line.
					if (!InBounds(curCoords + moveDir) && !curSlot.CanWrap()) {
						
						for (int j = 0; j < lineLen; j ++) {
							int valFound = scratchGrid[OneDeeMax(curLineCoords[j])].value;
							EffectSlot(result,curLineCoords[j],valFound,MoveResult.SQUISH);
							if (kVerbose) {
								Debug.Log(p+": SQUISH: "+curLineCoords[j]);
							}
						}
						break;
					}
					
					#endregion
					
					#region MOVE TEST
					
					// Room ahead, either an empty cell or one whose tile is already planned to
					// move, slides the whole line. This is the only rule that needs no blocker.
					if (nextSlot.IsEmpty() || IsEffectedAndMoving(result,nextSlot)) {
						
						for (int j = 0; j < lineLen; j ++) {
							bool offBoard = !InBounds(curLineCoords[j] + moveDir);
							int valFound = scratchGrid[OneDeeMax(curLineCoords[j])].value;
							EffectSlot(result,curLineCoords[j],valFound,offBoard ? MoveResult.WRAP : MoveResult.SHIFT);
							if (kVerbose) {
								Debug.Log(p+": SHIFT: "+curLineCoords[j]+", "+offBoard);
							}
						}
						
						result.changedGrid = true;
						break;
					}
					
					#endregion
					
					#region MERGE TEST
					
					// A merge ahead: the tiles behind shift, the current tile merges forward and
					// the cell ahead is the target. For example, moving right over a row ending
					// 1,2 against the edge, if neither tile can wrap and CanMerge accepts the
					// pair, the 2 squishes first. Then the 1 merges into it, and the squish is
					// replaced by MERGE_SQUISH.
					if (Slot.CanMerge(curSlot,nextSlot)) {
						
						for (int j = 0; j < lineLen-1; j ++) {
							bool offBoard = !InBounds(curLineCoords[j] + moveDir);
							int valFound = scratchGrid[OneDeeMax(curLineCoords[j])].value;
							EffectSlot(result,curLineCoords[j],valFound,offBoard ? MoveResult.WRAP : MoveResult.SHIFT);
							if (kVerbose) {
								Debug.Log(p+": SHIFT: "+curLineCoords[j]+", "+offBoard);
							}
						}
						
						bool curOffBoard = !InBounds(curSlot.coords + moveDir);
						EffectSlot(result,curSlot.coords,curSlot.value,curOffBoard ? MoveResult.WRAP : MoveResult.MERGE_SHIFT);
						EffectSlot(result,nextSlot.coords,nextSlot.value,MoveResult.MERGE_SQUISH);
						if (kVerbose) {
							Debug.Log(p+": MERGE_SHIFT: "+curSlot.coords+", "+curOffBoard);
							Debug.Log(p+": MERGE_SQUISH: "+nextSlot.coords);
						}
						result.changedGrid = true;
						break;
					}
					
					#endregion
					
					#region SQUISH TEST
					
					// Blocked by an immovable tile or one already squished. Cells in the line that
					// already have an effect keep it.
					bool squish = !nextSlot.CanMove();
					int squishIndex = GetEffectIndex(result,nextSlot.coords);
					if (squishIndex != -1) {
						squish = squish || result.slots[squishIndex].move == MoveResult.SQUISH;
					}
					if (squish) {
						for (int j = 0; j < lineLen; j ++) {
							if (GetEffectIndex(result,curLineCoords[j]) == -1) {
								int valFound = scratchGrid[OneDeeMax(curLineCoords[j])].value;
								EffectSlot(result,curLineCoords[j],valFound,MoveResult.SQUISH);
								if (kVerbose) {
									Debug.Log(p+": SQUISH: "+curLineCoords[j]);
								}
							}
						}
						break;
					}
					
					#endregion
					
					#region WRAP TEST
					
					// A line as long as the board can only form when wrapping tiles fill a ring,
					// so it rotates as a whole.
					if (lineLen == gridSize) {
						for (int j = 0; j < lineLen; j ++) {
							bool offBoard = !InBounds(curLineCoords[j] + moveDir);
							int valFound = scratchGrid[OneDeeMax(curLineCoords[j])].value;
							EffectSlot(result,curLineCoords[j],valFound,offBoard ? MoveResult.WRAP : MoveResult.SHIFT);
							if (kVerbose) {
								Debug.Log(p+": SHIFT: "+curLineCoords[j]+", "+offBoard);
							}
						}
						result.changedGrid = true;
						break;
					}
					
					#endregion
					
					// Otherwise the next cell joins the line and the tests repeat on it.
					curCoords = Wrap(curCoords,moveDir);
					
					curLineCoords[lineLen] = curCoords;
					lineLen ++;
					
				}
				
				#endregion
				
			}
			
			
		}
		
		// TALLY EMPTY
		
		for (int i = 0; i < gridLength; i ++) {
			// Scratch cells emptied by the plan count here, because destinations are never written
			// into scratchGrid. So any moving tile makes this non-zero.
			result.emptySlots += scratchGrid[i].IsEmpty() ? 1 : 0;
		}
		
		// SORT
		
		SlotEffect[] sorted = new SlotEffect[kMaxGridLength];
		// Reorders the effects into the same leading-edge order. totalSlots is unchanged and
		// sorted has 16 entries.
		int sort = 0;
		int directionX = moveDir.x == 0 ? 1 : -(int)moveDir.x;
		int directionY = moveDir.y == 0 ? 1 : -(int)moveDir.y;
		for (int i = moveDir.x > 0 ? gridSize-1 : 0; i >= 0 && i < gridSize; i +=directionX) {
			for (int j = moveDir.y > 0 ? gridSize-1 : 0; j >= 0 && j < gridSize; j +=directionY) {
				for (int k = 0; k < result.totalSlots; k ++) {
					SlotEffect s = result.slots[k];
					if (s.coords.x != i || s.coords.y != j) {
						continue;
					}
					if (kVerbose) {
						Debug.Log(result.slots[k].coords+": "+result.slots[k].move);
					}
					sorted[sort] = result.slots[k];
					sort ++;
				}
			}
		}
		
		result.slots = sorted;
		return result;
		
	}
	
	/// <summary>
	/// Records one effect. A new coordinate is appended. An existing one is replaced unless the new
	/// move is SQUISH, so a squish never downgrades a move or a merge. Moving effects empty the
	/// scratch cell, which lets later tiles see room there.
	/// </summary>
	private void EffectSlot(ShiftResult result, Vector2 coords, int value, MoveResult move) {
		
		SlotEffect effect = result.slots[result.totalSlots];
		effect.coords = coords;
		effect.move = move;
		effect.value = value;
		
		int index = GetEffectIndex(result,coords);
		// Skipping here is what lets the second pass upgrade a squish but never the reverse.
		if (index >= 0 && move == MoveResult.SQUISH) {
			return;
		}
		
		result.slots[index >= 0 ? index : result.totalSlots] = effect;
		result.totalSlots += index >= 0 ? 0 : 1;
		
		// Squished cells and merge targets stay occupied in scratch.
		if (move != MoveResult.SQUISH && move != MoveResult.MERGE_SQUISH) {
			scratchGrid[OneDeeMax(coords)].type = SlotType.EMPTY;
			scratchGrid[OneDeeMax(coords)].value = 0;
		}
	}
	
	/// <summary>
	/// Callers must know the effect exists. An index of -1 would throw.
	/// </summary>
	private SlotEffect GetEffect(ShiftResult result, Vector2 coords) {
		int index = GetEffectIndex(result,coords);
		return result.slots[index];
	}
	
	private int GetEffectIndex(ShiftResult result, Vector2 coords) {
		for (int i = 0; i < result.totalSlots; i ++) {
			if (result.slots[i].coords.x == coords.x && result.slots[i].coords.y == coords.y) {
				return i;
			}
		}
		return -1;
	}
	
	private bool IsEffectedSlot(ShiftResult result, Slot slot) {
		return GetEffectIndex(result,slot.coords) != -1;
	}
	
	/// <summary>
	/// True when the cell has an effect other than SQUISH or MERGE_SQUISH, meaning its tile is
	/// leaving.
	/// </summary>
	private bool IsEffectedAndMoving(ShiftResult result, Slot slot) {
		int index = GetEffectIndex(result,slot.coords);
		if (index == -1) {
			return false;
		}
		return result.slots[index].move != MoveResult.SQUISH && result.slots[index].move != MoveResult.MERGE_SQUISH;
	}
	
	/// <summary>
	/// The outcome of one planned move: direction, effects in leading-edge order, the count of
	/// effects, empty scratch cells, and whether anything moves.
	/// </summary>
	public class ShiftResult {
		
		public Vector2 moveDir;
		public SlotEffect[] slots;
		public int totalSlots;
		public int emptySlots;
		public bool changedGrid;
		
		/// <summary>
		/// Stores the plan under keys prefixed by name, kept local only.
		/// </summary>
		public void Save(string name) {
			
			VoRemember.onlyLocalSave = true;
			
			VoRemember.Bool(name+"Exists",true);
			VoRemember.Int(name+"MoveDirX",(int)moveDir.x);
			VoRemember.Int(name+"MoveDirY",(int)moveDir.y);
			VoRemember.Int(name+"TotalSlots",totalSlots);
			VoRemember.Int(name+"EmptySlots",emptySlots);
			VoRemember.Bool(name+"ChangedGrid",changedGrid);
			for (int i = 0; i < totalSlots; i ++) {
				VoRemember.Int(name+"Slot"+i+"CoordsX",(int)slots[i].coords.x);
				VoRemember.Int(name+"Slot"+i+"CoordsY",(int)slots[i].coords.y);
				VoRemember.Int(name+"Slot"+i+"Move",(int)slots[i].move);
				VoRemember.Int(name+"Slot"+i+"Value",slots[i].value);
			}
			
			VoRemember.onlyLocalSave = false;
			
		}
		
		/// <summary>
		/// Returns null unless name+"Exists" is true. The slots array is sized exactly totalSlots.
		/// </summary>
		public static ShiftResult Load(string name) {
			
			VoRemember.onlyLocalSave = true;
			
			// onlyLocalSave is reset on this early return as well.
			if (!VoRemember.Bool(name+"Exists")) {
				VoRemember.onlyLocalSave = false;
				return null;
			}
			
			ShiftResult res = new ShiftResult();
			res.moveDir = new Vector2(VoRemember.Int(name+"MoveDirX"),VoRemember.Int(name+"MoveDirY"));
			res.totalSlots = VoRemember.Int(name+"TotalSlots");
			res.emptySlots = VoRemember.Int(name+"EmptySlots");
			res.changedGrid = VoRemember.Bool(name+"ChangedGrid");
			res.slots = new SlotEffect[res.totalSlots];
			for (int i = 0; i < res.totalSlots; i ++) {
				res.slots[i] = new SlotEffect();
				res.slots[i].coords = new Vector2(VoRemember.Int(name+"Slot"+i+"CoordsX"),VoRemember.Int(name+"Slot"+i+"CoordsY"));
				res.slots[i].move = (MoveResult)VoRemember.Int(name+"Slot"+i+"Move");
				res.slots[i].value = VoRemember.Int(name+"Slot"+i+"Value");
			}
			
			VoRemember.onlyLocalSave = false;
			
			return res;
		}
		
		public static void Clear(string name) {
			VoRemember.onlyLocalSave = true;
			VoRemember.Bool(name+"Exists",false);
			VoRemember.onlyLocalSave = false;
		}
	}
	
	/// <summary>
	/// A value type: EffectSlot edits a copy and writes it back into the array.
	/// </summary>
	public struct SlotEffect {
		public Vector2 coords;
		public MoveResult move;
		public int value;
	}
	
	/// <summary>
	/// Reads the local "InProgress" flag that SaveGameForReal sets.
	/// </summary>
	public static bool InProgress() {
		VoRemember.onlyLocalSave = true;
		bool retVal = VoRemember.Bool("InProgress");
		VoRemember.onlyLocalSave = false;
		return retVal;
	}
	
	/// <summary>
	/// Always writes false, whatever inProgress is.
	/// </summary>
	public static void SetInProgress(bool inProgress) {
		VoRemember.onlyLocalSave = true;
		VoRemember.Bool("InProgress",false);
		VoRemember.onlyLocalSave = false;
	}
	
	private void SaveGame() {
		SaveGameForReal();
	}
	
	/// <summary>
	/// Writes the move count, each cell value (0 for empty) and both spawn lists to local storage.
	/// Nothing is written while the ending is locked, in a tutorial or on the short board. Slot
	/// types are not stored, so LoadGame rebuilds every non-zero cell as a NUMBER.
	/// </summary>
	public void SaveGameForReal() {
		
		if (Ending.isLocked) {
			return;
		}
		
		// desireToSave is only cleared once the ending lock check has passed.
		desireToSave = false;
		
		if (Tutorial.IsActive()) {
			return;
		}
		
		if (shortBoard) {
			return;
		}
		
		string format = string.Empty;
		
		VoRemember.onlyLocalSave = true;
		
		VoRemember.Bool("InProgress",true);
		
		VoRemember.Int(format+"NumMoves",numMoves);
		// One CryptoInt per cell, keyed "Grid" plus the raw index.
		for (int i = 0; i < gridLength; i ++) {
			Slot slot = grid[i];
			VoRemember.CryptoInt(format+"Grid"+i,slot.type == SlotType.EMPTY ? 0 : slot.value);
		}
		
		VoRemember.PseudoListInt(format+"SpawnNumbers",numbers);
		VoRemember.PseudoListInt(format+"SpawnSpecial",special);
		
		VoRemember.onlyLocalSave = false;
	}
	
	private void SaveGameSlice(int slice) {
		
	}
	
	/// <summary>
	/// Rebuilds a saved game. StartGame(false) first resets flags and generators on an empty board.
	/// Then the 4x4 board, the counters, the preview and the saved lists are restored, and the
	/// saved end state is replayed.
	/// </summary>
	public void LoadGame() {
		
		// Must come first, because it clears the grid and sets the board size that this method
		// then replaces.
		StartGame(false);
		
		VoRemember.onlyLocalSave = true;
		
		numMoves = VoRemember.Int("NumMoves");
		
		// Saved games are always loaded at the full 4x4 size.
		SetGridSize(kMaxGridSize);
		ShowGrid(true);
		
		int num6s = 0;
		for (int i = 0; i < gridLength; i ++) {
			
			int value = VoRemember.CryptoInt("Grid"+i);
			if (value > 0) {
				Slot slot = grid[i];
				
				slot.type = SlotType.NUMBER;
				slot.value = value;
				
				Tile tile = Threes.SpawnTile();
				tile.SetSlot(slot,0,SlotType.EMPTY);
				tile.GotoCoords(slot.coords);
				slot.tile = tile;
				
				if (value == 6144) {
					num6s ++;
				}
			}
		}
		
		if (num6s >= 2) {
			ending.GetReady();
		}
		
		// Runs before the saved lists are restored. A stored value of 0 or less makes it draw from
		// the fresh lists StartGame built.
		PredictFuture(VoRemember.CryptoInt("NextValue"));
		
		// These replace the generators StartGame built.
		numbers = VoRemember.PseudoListInt("SpawnNumbers");
		special = VoRemember.PseudoListInt("SpawnSpecial");
		
		FindHighestRank();
		RecountScore();
		RefreshAll();
		FindGold();
		
		VoRemember.onlyLocalSave = true;
		int flagState = VoRemember.Int("EndGameState");
		VoRemember.onlyLocalSave = false;
		// A stored lost state is dropped when the board has an empty cell and nothing above 6144,
		// because such a board is still playable.
		if (flagState != 0) {
			bool hasEmpty = false;
			bool has6s = false;
			for (int i = 0; i < gridLength; i ++) {
				Slot slot = grid[i];
				hasEmpty = hasEmpty || slot.value == 0;
				has6s = has6s || slot.value > 6144;
			}
			if (hasEmpty && !has6s) {
				flagState = 0;
				VoRemember.onlyLocalSave = true;
				VoRemember.Int("EndGameState",0);
				VoRemember.onlyLocalSave = false;
			}
		}
		// 1 replays the lost screen. 2 recounts instantly with the menu already hidden.
		switch (flagState) {
			
			case 0:
				break;
				
			case 1:
				EndGamePreCount(true);
				break;
				
			case 2:
				state = GameState.LOST;
				ui.midMenu.QuickFlee();
				StartCoroutine(CountScore(true));
				break;
				
		}

		
	}
	
	/// <summary>
	/// Shows the non-empty tiles one after another, 0.03 s apart, in SortSlots order. Moves are
	/// blocked until the last one appears.
	/// </summary>
	private IEnumerator AppearTiles() {
		
		Slot[] slots = new Slot[gridLength];
		for (int i=0; i<gridLength; i++) {
			slots[i] = grid[i];
		}
		
		Hack.SortSlots(ref slots);
		
		float delay = 0f;
		for (int i=0; i<gridLength; i++) {
			
			if (slots[i].value == 0) {
				continue;
			}
			
			slots[i].tile.AppearDelay(delay);
			
			delay += 0.03f;
			
		}
		
		// Moves stay blocked for the total delay.
		canMove = false;
		yield return new WaitForSeconds(delay);
		canMove = true;
		
	}
	
	private IEnumerator PlayMerge(int[] mergeRanks) {
		yield return 0;
	}
	
	/// <summary>
	/// Counts non-empty cells of the given rank. GetRank maps 1 and 2 to 0.
	/// </summary>
	public int CountRanks(int rank) {
		int count = 0;
		for (int i = 0; i < gridLength; i ++) {
			Slot slot = grid[i];
			if (slot.value == 0) {
				continue;
			}
			if (GetRank(slot.value) == rank) {
				count ++;
			}
		}
		return count;
	}
	
	public int CountTiles() {
		int count = 0;
		for (int i = 0; i < gridLength; i ++) {
			Slot slot = grid[i];
			if (slot.value == 0) {
				continue;
			}
			count ++;
		}
		return count;
	}
	
	public Slot[] GetSlotsWithRank(int rank) {
		Slot[] slots = new Slot[CountRanks(rank)];
		int next = 0;
		for (int i = 0; i < gridLength; i ++) {
			Slot slot = grid[i];
			if (slot.value == 0) {
				continue;
			}
			if (GetRank(slot.value) == rank) {
				slots[next] = slot;
				next ++;
			}
		}
		return slots;
	}
	
	/// <summary>
	/// Returns null when no cell holds 3 or more. Otherwise it picks random cells until one does;
	/// the pre-check guarantees that loop ends.
	/// </summary>
	public Slot GetRandomRankedSlot() {
		bool found = false;
		for (int i = 0; i < gridLength; i ++) {
			if (grid[i].value >= 3) {
				found = true;
				break;
			}
		}
		if (!found) {
			return null;
		}
		// Rejection sampling over all gridLength cells.
		while (true) {
			Slot slot = grid[UnityEngine.Random.Range(0,gridLength)];
			if (slot.value >= 3) {
				return slot;
			}
		}
	}
	
	public int[] GetBoard() {
		int[] board = new int[gridLength];
		for (int i = 0; i < gridLength; i ++) {
			Slot slot = grid[i];
			board[i] = slot.value;
		}
		return board;
	}
	
	/// <summary>
	/// True when some cell of the rank's value has an orthogonal neighbour with the same value.
	/// Fewer than two such cards returns false at once.
	/// </summary>
	public bool AdjacentRanks(int rank) {
		if (CountRanks(rank) < 2) {
			return false;
		}
		int value = GetValue(rank);
		for (int i = 0; i < gridLength; i ++) {
			Vector2 coords = TwoDeeCur(i);
			Slot slot = GetSlot(coords);
			if (slot.value != value) {
				continue;
			}
			if (InBounds(coords - Vector2.right) && GetSlot(coords - Vector2.right).value == value) {
				return true;
			}
			if (InBounds(coords + Vector2.right) && GetSlot(coords + Vector2.right).value == value) {
				return true;
			}
			if (InBounds(coords - Vector2.up) && GetSlot(coords - Vector2.up).value == value) {
				return true;
			}
			if (InBounds(coords + Vector2.up) && GetSlot(coords + Vector2.up).value == value) {
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// On pause this updates the platform status, refreshes a home widget on Amazon builds with the
	/// best score and card, and saves. On resume it restores the status bar.
	/// </summary>
	public void OnApplicationPause(bool paused) {
		if (paused) {
			VoBinding.GoogleLand();
			
			if (BuildManager.type == BuildType.AMAZON && AndroidHelper.IsGroot()) {
				
				Score[] hs = leaderboard.GetScores();
				string highScore = "0";
				if (hs.Length > 0) {
					highScore = hs[0].score.ToString()+" - "+hs[0].name;
				}
				string bestCard = null;
				int rank = VoRemember.Int("RecordRank");
				// A rank of 0 is shown as 1, so names needs an entry at every rank it may be
				// indexed with.
				if (rank == 0) {
					rank = 1;
				}
				if (rank > 0) {
					bestCard = GetValue(rank).ToString()+" - "+names[rank];
				}
				
				AndroidHelper.UpdateHeroWidget(
					VoSingleton<Localizer>.I.GetTranslation("HeroWidget_BestScore"),
					highScore,
					VoSingleton<Localizer>.I.GetTranslation("HeroWidget_BestCard"),
					bestCard,
					rank);
			}
			
			// Saving on pause uses the same path as quitting.
			OnApplicationQuit();
		} else {
			VoBinding.GoogleTakeoff("");
			StatusBar.SetState(StatusBar.GetState());
		}
	}
	
	/// <summary>
	/// Clears any half-done drag and then saves, but only for PLAYING or LOST boards.
	/// </summary>
	public void OnApplicationQuit() {
		ResetPreviews();
		if (state == GameState.PLAYING || state == GameState.LOST) {
			SaveGameForReal();
		}
	}
	
	[ContextMenu("Build Animations")]
	public void BuildAnimations() {
		
		Debug.Log("functionality killed to remove reflection");
		
	}
	
	private Color GetBorderColor(float p) {
		if (p < 1) {
			return Color.Lerp(Color.black,Color.black,p);
		} else {
			return Color.Lerp(Color.black,Color.white,p-1);
		}
	}
	
	
	
	/// <summary>
	/// Gets the target frame rate, depending on battery state.
	/// </summary>
	/// <returns>The target frame rate.</returns>
	public static int GetTargetFrameRate() {
		// The caller must not already be in local-save mode, because this forces onlyLocalSave
		// back to false on exit.
		VoHelp.Assert(!VoRemember.onlyLocalSave,"WARNING: GetTargetFramerate disables local save!!",null);
		VoRemember.onlyLocalSave = true;
		// 30 fps when the battery flag is set, otherwise 60.
		int retVal = VoRemember.Bool("BatteryState") ? 30 : 60;
		VoRemember.onlyLocalSave = false;
		return retVal;
	}
	
	// MANAGERS
	
	
	private static void CloudUpdatedEvent(List<object> keys) {
		// Reloads stats only when the cloud data includes the stats key.
		if (keys.Contains("STATS_MasterString")) {
			Stats.Load();
		}
	}
	
	//STATIC ACCESSORS
	
	public static Slot GetSlot(Vector2 coords) {
		return GetSlot((int)coords.x,(int)coords.y);
	}
	
	public static Slot GetSlot(int x, int y) {
		return VoSingleton<Threes>.I.grid[OneDeeMax(x,y)];
	}
	
	/// <summary>
	/// Steps one cell along moveDir. A step that leaves InBounds wraps to the opposite edge on the
	/// moving axis. For example, (3,1) moving right becomes (0,1). With shortBoard on, (2,1) moving
	/// down becomes (2,3), because row 0 is out of bounds.
	/// </summary>
	public static Vector2 Wrap(Vector2 coords, Vector2 moveDir) {
		
		if (InBounds(coords + moveDir)) {
			return coords + moveDir;
		}
		
		// Only the moving axis is reset. The other coordinate is kept.
		coords.x = moveDir.x == 0 ? coords.x : (moveDir.x < 0 ? gridSize-1 : 0);
		coords.y = moveDir.y == 0 ? coords.y : (moveDir.y < 0 ? gridSize-1 : 0);
		
		return coords;
	}
		
	/// <summary>
	/// A cell is in bounds when it lies inside gridSize, above row 0 on the short board, and not in
	/// a centre row while disableCenter is set.
	/// </summary>
	public static bool InBounds(Vector2 v) {
		// The centre rows are 1 to gridSize-2, so on a 4x4 board rows 1 and 2.
		if (disableCenter && v.y > 0 && v.y < gridSize-1) {
			return false;
		}
		return v.x >= 0 && v.x < gridSize && v.y >= (shortBoard ? 1 : 0) && v.y < gridSize;
	}
	
	/// <summary>
	/// 1 is up, 2 left, 3 down and 4 right. Any other id gives the zero vector.
	/// </summary>
	public static Vector2 IdToDir(int id) {
		Vector2 res = new Vector2();
		switch (id) {
			case 1: res = new Vector2( 0, 1); break;
			case 2: res = new Vector2(-1, 0); break;
			case 3: res = new Vector2( 0,-1); break;
			case 4: res = new Vector2( 1, 0); break;
		}
		return res;
	}
	
	/// <summary>
	/// Inverse of IdToDir: y &gt; 0 is tested first, and the zero vector gives 0.
	/// </summary>
	public static int DirToId(Vector2 dir) {
		if (dir.y > 0) {
			return 1;
		} else if (dir.x < 0) {
			return 2;
		} else if (dir.y < 0) {
			return 3;
		} else if (dir.x > 0) {
			return 4;
		}
		return 0;
	}
	
	/// <summary>
	/// 3 raised to the rank, or 0 below rank 1. For example, 3 scores 3, 6 scores 9 and 6144 scores
	/// 531441.
	/// </summary>
	public static int GetScore(int slotValue)
	{
		float rank = GetRank(slotValue);
		return rank < 1 ? 0 : (int)Mathf.Pow(3,rank);
	}
	
	/// <summary>
	/// Halves the value with integer division until it is 3 or less, counting one rank per halving.
	/// 3 is rank 1, 48 is rank 5, and values below 3 are rank 0.
	/// </summary>
	public static int GetRank(int value) {
		if (value < 3) {
			return 0;
		}
		int rank = 1;
		while (value > 3) {
			value = value/2;
			rank ++;
		}
		return rank;
	}
	
	/// <summary>
	/// Inverse of GetRank: 3*2^(rank-1). Rank 1 gives 3 and rank 12 gives 6144. Rank 0 gives 0,
	/// because (int)0.5 is 0.
	/// </summary>
	public static int GetValue(int rank) {
		return 3*(int)Mathf.Pow(2,rank-1);
	}
	
	public static Scoreboard GetLeaderboard() {
		return VoSingleton<Threes>.I.leaderboard;
	}
	
	public static Vector2 CoordsToWorld(Vector2 coords) {
		return CoordsToWorld(coords.x,coords.y);
	}
	
	/// <summary>
	/// Centres the grid on the origin and scales by slot size, truncating to whole pixels. For
	/// example, on a 4x4 board (0,0) maps to (-126,-180).
	/// </summary>
	public static Vector2 CoordsToWorld(float x, float y) {
		
		Vector2 pos = new Vector2();
		
		pos.x = x - gridSize * 0.5f;
		pos.y = y - gridSize * 0.5f;
		
		pos.x += 0.5f;
		pos.y += 0.5f;
		
		pos.x *= VoSingleton<Threes>.I.kSlotWidth;
		pos.y *= VoSingleton<Threes>.I.kSlotHeight;
		
		pos.x = (int)pos.x;
		pos.y = (int)pos.y;
		
		return pos;
	}
	
	/// <summary>
	/// Scales a world point back into cell units and rounds it to whole cells.
	/// </summary>
	public static Vector2 WorldToCoords(Vector3 world) {
		Vector2 pos = (Vector2)world;
		
		pos.x /= VoSingleton<Threes>.I.kSlotWidth;
		pos.y /= VoSingleton<Threes>.I.kSlotHeight;
		
		pos.x -= 0.5f;
		
		pos.x += gridSize * 0.5f;
		pos.y += gridSize * 0.5f;
		
		pos.x = (int)Mathf.Round(pos.x);
		pos.y = (int)Mathf.Round(pos.y);
		
		return pos;
	}
	
	public static int OneDeeMax(Vector2 coords) {
		return OneDeeMax((int)coords.x,(int)coords.y);
	}
	
	/// <summary>
	/// Row-major index with a stride of 4. For example, (1,2) gives 9.
	/// </summary>
	public static int OneDeeMax(int x, int y) {
		return x + y * kMaxGridSize;
	}
	
	/// <summary>
	/// Inverse of OneDeeMax: 9 gives (1,2).
	/// </summary>
	public static Vector2 TwoDeeMax(int i) {
		return new Vector2(i%kMaxGridSize,Mathf.Floor(i/kMaxGridSize));
	}
	
	/// <summary>
	/// The Cur variants forward to the Max ones, so indices use a stride of 4 whatever the board
	/// size.
	/// </summary>
	public static int OneDeeCur(Vector2 coords) {
		return OneDeeMax(coords);
	}
	
	public static int OneDeeCur(int x, int y) {
		return OneDeeMax(x,y);
	}
	
	public static Vector2 TwoDeeCur(int i) {
		return TwoDeeMax(i);
	}
	
	/// <summary>
	/// Finishes start-up once the game scenes are in: loads the stats and resumes a saved game.
	/// </summary>
	public void LoadPart() {
		Stats.Load();
		completedTutorial = VoRemember.Bool("CompletedTutorial");
		triangulous.Activate();
		if (InProgress()) {
			// A saved lost game takes the bar away again as it loads.
			AllowPause(true);
			LoadGame();
		}
	}
	
	/// <summary>
	/// stamps holds one score stamp per cell for CountScore. Awake fills it from stampPrefab when
	/// none were assigned.
	/// </summary>
	public FinalStamp stampPrefab;
	public FinalStamp[] stamps;
	/// <summary>
	/// The ending is got ready by two 6144 cards, locked in by a merge above rank 12, and unreadied
	/// by ExitGame.
	/// </summary>
	public Ending ending;
	public Triangulous triangulous;
}
