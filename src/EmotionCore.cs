/*
 * Drives tile faces and voice lines each frame from the board state in Threes. Update first finds
 * the highest rank among newly placed cards and plays a greeting or a chain of interest voices. It
 * then counts down the idle and voice timers to play idle emotes. Next it gives every tile of
 * value 3 or more that has an equal neighbour a merge face pointing toward that neighbour, and
 * finally returns the remaining tiles to a smile or dead face. nextIdle and nextVoice are shared
 * countdowns, refilled with random delays by ResetIdle and ResetVoice.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EmotionCore : VoSingleton<EmotionCore> {
	/// <summary>
	/// Direction id of the last move, taken from Threes.DirToId on each move; the merge-face scan
	/// offsets from it.
	/// </summary>
	public static int mergeDir = 1;

	/// <summary>
	/// Largest rank seen among new cards since Reset; only a rank above it counts as a new record.
	/// </summary>
	private int highestRank = 0;
	/// <summary>
	/// Copy of Threes.numMoves from the previous frame, used to notice that a move happened.
	/// </summary>
	private int numMoves = 0;
	
	/// <summary>
	/// Countdowns in seconds, decremented only while playing and either able to move or showing the
	/// new card menu.
	/// </summary>
	public float nextIdle;
	public float nextVoice;
	public float voiceVolume;

	public float minIdleDelay	= 30;
	public float maxIdleDelay	= 90;
	public float minVoiceDelay	= 30;
	public float maxVoiceDelay	= 90;
	
	public EmotionCore () {
	}
	
	public override void Awake () {
		base.Awake();
	}
	
	public void Reset () {
		ResetIdle();
		ResetVoice();
		
		highestRank = 0;
		numMoves	= 0;
	}
	
	void Update () {
		if (Threes.state != GameState.PLAYING && Threes.state != GameState.LOST) return;
		
		// A changed move counter means a move happened since the last frame, which refreshes
		// mergeDir and the idle timer below.
		bool shouldTeleport = Threes.numMoves != numMoves;
		
		numMoves = Threes.numMoves;
		
		// Find the new highest ranked tile
		int newHighestRank	= 0;
		int numTilesWithNewRank	= 0;
		
		// A higher rank starts the count again, so lower tiles met first are not counted.
		foreach (AnimTile animTile in Threes.newCards) {
			// For example, new ranks 2, 4, 4 give newHighestRank 4 and numTilesWithNewRank 2.
			if (animTile.rank > newHighestRank) numTilesWithNewRank = 0;
			newHighestRank = Mathf.Max(newHighestRank, animTile.rank);
			
			if (animTile.rank == newHighestRank)
				numTilesWithNewRank++;
		}
		
		bool realHighestRank = highestRank < newHighestRank;
		
		if (realHighestRank)
			highestRank = newHighestRank;
		
		// Arbitrary rank required to show up for happy voice
		int voiceRank = highestRank - 2;
		
		// On a short board, any new card of the top new rank may speak at once, because voiceRank
		// 0 and nextVoice 0 pass the third branch below.
		if (Threes.shortBoard && Threes.newCards.Count > 0) {
			voiceRank = 0;
			nextVoice = 0;
			ResetIdle();
		}
		
		// greetings etc
		if (Ending.isReady) {
			ResetIdle();
		
		} else foreach (AnimTile animTile in Threes.newCards) {
			// A greeting plays only when exactly one tile reaches a new record. Otherwise a card
			// matching the board's highest rank makes every tile of that rank voice interest.
			// Failing that, a top new card speaks if the voice timer ran out and it is within two
			// ranks of the record: with highestRank 6, ranks 5 and 6 qualify.
			if (realHighestRank && animTile.rank == highestRank && numTilesWithNewRank == 1) {
				PlayVoice(animTile, animTile.rank, EmoteType.GREETINGS);
			
			} else if (animTile.rank == newHighestRank && animTile.rank == Threes.highestRank) {
			
				StartCoroutine(FancyInterest(animTile.rank));
				
				ResetVoice();
				
			} else if (animTile.rank == newHighestRank && animTile.rank > 0 && animTile.rank > voiceRank && nextVoice <= 0) {
			
				PlayVoice(animTile, animTile.rank, EmoteType.GREETINGS);
				
			}
		}
		
		// idle/during new card menu
		NewCardMenu newCardMenu = Threes.I.ui.newCardMenu;
		
		// Both emote branches also need nextVoice <= 0. If neither plays, nextIdle stays at or
		// below zero and is retried every frame. The new card menu takes priority over a random
		// tile.
		if (Threes.state == GameState.PLAYING && (Threes.canMove || (newCardMenu != null && newCardMenu.activated))) {
		
			nextIdle -= Time.deltaTime;
			
			if (nextIdle <= 0) {
			
				AnimTile randomTile = Threes.I.randomCards.GetNext();
				
				if (newCardMenu != null && newCardMenu.activated && nextVoice <= 0) {
					PlayVoice(newCardMenu.tile, newCardMenu.rank, newCardMenu.idleEmote);
					ResetIdle();
					
				} else if (randomTile != null && !randomTile.IsPlaying() && nextVoice <= 0) {
					PlayVoice(randomTile, randomTile.rank, EmoteType.IDLE);
					ResetIdle();
				}
			}
			
			nextVoice -= Time.deltaTime;
		}
		
		if (shouldTeleport) {
			mergeDir = Threes.DirToId(Threes.lastMoveDir);
			
			ResetIdle();
		}
		

		// Set merge faces
		bool[] mergeBools = new bool[Threes.gridLength];
		
		// Pass 0 tests only the neighbour in the mergeDir direction, so tiles that can merge along
		// the last move claim their face first. Pass 1 tries all four directions for the tiles not
		// yet marked in mergeBools.
		for (int pass = 0; pass < 2; pass++) {
		for (int i = 0; i < Threes.gridLength; i++) {
			if (mergeBools[i]) continue;
		
			Slot currentSlot = Threes.GetSlot(Threes.TwoDeeCur(i));
			
			if (currentSlot.value < 3) continue;
			if (currentSlot.tile == null) continue;
			
			AnimTile currentTile = currentSlot.tile as AnimTile;
			
			// A tile already animating is marked handled, so neither this scan nor the reset loop
			// below overrides it.
			if (currentTile.IsPlaying()) {
				mergeBools[i] = true;
				continue;
			}
			
			Vector2 currentCoords = currentSlot.coords;
			
			// When oldV differs from the slot value, the tile has not caught up with its new
			// value, so it gets no merge face yet.
			if (currentTile.oldV != currentSlot.value) continue;
			if (currentTile.isDead) continue;
			
			for (int dir = 0; dir < 4; dir++) {
				if (dir > 0 && pass == 0) continue;
				// At preview progress 0.25 or more, only the first two directions (offsets 0 and
				// 2) are checked.
				if (Threes.previewP >= 0.25f && dir > 1) continue;
				
				int mod = 0;
				
				// Dir order 0, 1, 2, 3 adds offsets 0, 2, 1, 3 to mergeDir before wrapping. The
				// anti-direction is always two ids beyond the checked one.
				switch (dir) {
				case 1: mod = 2; break;
				case 2: mod = 1; break;
				case 3: mod = 3; break;
				}
				
				Vector2 dirIterator 	= Threes.IdToDir(VoHelp.Wrap(mergeDir + mod, 		1, 5));
				Vector2 antiDirIterator	= Threes.IdToDir(VoHelp.Wrap(mergeDir + mod + 2,	1, 5));
				
				Vector2 checkCoords = currentCoords + dirIterator;
				
				if (!Threes.InBounds(checkCoords)) continue;
			
				Slot checkSlot = Threes.GetSlot(checkCoords);
				
				if (checkSlot.value != currentSlot.value) continue;
				
				// Tiles already at the value of the maximum supported rank get no merge face.
				if (currentSlot.value == Threes.GetValue(Threes.kMaxSupportedTiles)) continue;
				
				if (checkSlot.tile == null) continue;
				
				mergeBools[i] = true;
			
				// A vertical neighbour gives nextV. A horizontal one also gives nextV when, at low
				// preview, the opposite side holds an equal value too. Otherwise it gives nextH,
				// flipped when the neighbour lies at negative x.
				if (Mathf.Abs(dirIterator.y) > Mathf.Abs(dirIterator.x)) {
					currentTile.PlayAnimation("nextV");
				// previews
				} else if (Threes.previewP < 0.25f && Threes.InBounds(currentCoords + antiDirIterator) && Threes.GetSlot(currentCoords + antiDirIterator).value == currentSlot.value) {
					currentTile.PlayAnimation("nextV");
				} else {
					currentTile.PlayAnimation("nextH", 1, dirIterator.x < 0);
				}
				
				// The first matching direction wins.
				break;
			}
		
		}}
		
		// reset animation
		for (int i = 0; i < Threes.gridLength; i++) {
			Slot currentSlot = Threes.GetSlot(Threes.TwoDeeCur(i));
			
			if (currentSlot.value < 3) continue;
			if (currentSlot.tile == null) continue;
			
			AnimTile currentTile = currentSlot.tile as AnimTile;
			
			// An unmarked tile left partway through a merge face (GetP > 0) replays it with -2 and
			// its current flip. Otherwise it goes to dead or smile, and its pupils are centred.
			if (!mergeBools[i]) {
			
				bool idle = true;
					
					if (!currentTile.IsPlaying()) {
					
						if (currentTile.GetAnimation() == "ani_rank" + currentTile.rank + "_nextH" && currentTile.GetP() > 0) {
							currentTile.PlayAnimation("nextH", -2, currentTile.flipped);
							idle = false;
						} else if (currentTile.GetAnimation() == "ani_rank" + currentTile.rank + "_nextV" && currentTile.GetP() > 0) {
							currentTile.PlayAnimation("nextV", -2, currentTile.flipped);
							idle = false;
						} else {
							currentTile.PlayAnimation(currentTile.isDead ? "dead" : "smile");
						}
					}
					
					if (idle) {
						currentTile.MovePupil(-1, 0);
						currentTile.MovePupil(1,  0);
					}
			
			} else if (currentTile.GetAnimation() == "ani_rank" + currentTile.rank + "_nextH") {
				int dir = currentTile.GetFacing();
				currentTile.MovePupil(dir, currentTile.GetP());
			} else {
				currentTile.MovePupil(-1, 0);
				currentTile.MovePupil(1, 0);
			}
		}
		
	}
	
	public void PlayNope () {
		AnimTile tile = Threes.I.randomCards.GetNext();
		if (tile == null) return;
		
		PlayVoice(tile, tile.rank, EmoteType.NOPE);
		ResetIdle();
	}
	
	/// <summary>
	/// Every tile of the given rank voices INTEREST, 0.05 seconds apart. The first call plays the
	/// rank profile; the second replays that clip through PlayVoice's useAudio branch; later calls
	/// return null from PlayVoice. Each returned source is halved in volume.
	/// </summary>
	IEnumerator FancyInterest (int rank) {
		AudioSource lastAudio = null;
		
		int numPlays = 0;
		
		for (int i = 0; i < Threes.gridLength; i++) {
			Slot slot = Threes.GetSlot(Threes.TwoDeeCur(i));
			
			if (Threes.GetRank(slot.value) == rank) {
				AudioSource source = PlayVoice(slot.tile as AnimTile, rank, EmoteType.INTEREST, numPlays, lastAudio);
				numPlays++;
				
				if (source != null) {
					lastAudio = source;
					lastAudio.volume *= 0.5f;
				}
				
				yield return new WaitForSeconds(0.05f);
			}
		}
	}
	
	/// <summary>
	/// The profile index is clamped to kMaxSupportedTiles. If nothing plays, it returns null and
	/// leaves the voice timer alone; otherwise it attaches the source to the tile and restarts the
	/// voice countdown.
	/// </summary>
	AudioSource PlayVoice (AnimTile tile, int rank, EmoteType emote, int numPlays = 0, AudioSource useAudio = null) {
		
		AudioSource source = null;
		
		if (numPlays == 0) {
			source = VoiceCore.profiles[Mathf.Min(rank, Threes.kMaxSupportedTiles)].Play(emote);
		} else if (numPlays == 1 && useAudio) {
			source = VoAudio.Play(useAudio.clip, VoSingleton<EmotionCore>.I.voiceVolume, true);
		}
		
		if (source == null) return null;
		
		// Ranks 3 and 4 play at 0.8 of their volume.
		if (rank == 3) source.volume *= 0.8f;
		if (rank == 4) source.volume *= 0.8f;
		
		tile.AttachAudio(source);
		
		ResetVoice();
		
		return source;
	}
	
	public void ResetIdle () {
		nextIdle = UnityEngine.Random.Range(minIdleDelay, maxIdleDelay);
	}
	
	public void ResetVoice () {
		nextVoice = UnityEngine.Random.Range(minVoiceDelay, maxVoiceDelay);
	}
	
	/// <summary>
	/// Pausing or resuming restarts both countdowns with fresh random delays.
	/// </summary>
	public void OnApplicationPause (bool paused) {
		ResetIdle();
		ResetVoice();
	}
	
	
}
