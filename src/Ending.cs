/*
 * Runs the end-of-game sequence. A white overlay, rotating spinner, choir volume and tile faces
 * follow an eased progress value, then a scripted animation flies, flips, splits and rains cards
 * before opening the end-game menu. Callers use GetReady to reset, SetP to set the goal progress
 * (LockIn makes it non-decreasing), then Begin to play BeginCo, or End to fade out and Unready.
 * Update eases currentP toward goalP only while not ending, since BeginCo drives it itself. Cards
 * come from the endCards pool, which includes the prefab. Hidden cards are reused, and extra
 * copies are destroyed after falling off screen.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Ending : MonoBehaviour {
	/// <summary>
	/// True from GetReady until Unready; EmotionCore only resets its idle timer while it is set.
	/// </summary>
	public static bool isReady = false;
	/// <summary>
	/// isLocked stops SetP from lowering the goal; isEnding is set by BeginCo and stops Update
	/// easing; hasEnded is set by EndCo.
	/// </summary>
	public static bool isLocked;
	public static bool isEnding;
	public static bool hasEnded;
	
	public TwoDeeSprite	whiteness;
	
	public EndingCard	card;
	
	public EndingCard	prefabCard;
	private List<EndingCard> endCards = new List<EndingCard>();
	
	public Transform			spinner;
	public TwoDeeSprite[]		spinnerPieces;
	
	public Choir				choir;
	
	public AudioClip			endingJingle;
	
	private Vector3	savePosition;
	
	/// <summary>
	/// goalP is the target progress from SetP; currentP is the eased value that ApplyP shows.
	/// </summary>
	private float goalP;
	private float currentP;
	
	/// <summary>
	/// Set in BeginCo to release every SpinCard from its orbit into a fall.
	/// </summary>
	private bool doneSpinning;
	
	void Awake () {
		endCards.Add(prefabCard); // Add the prefab into the list so it'll be reused
	}
	
	public void GetReady () {
		// Repeated calls leave a sequence already under way untouched.
		if (isReady) return;
		
		whiteness.color.a		= 0;
		whiteness.Commit();
		
		card.sprite.color.a		= 0;
		card.sprite.scale		= Vector2.one;
		card.sprite.Commit();
		
		SetSpinnerAlpha(0);
		
		gameObject.SetActive(true);
		isReady = true;
		
		isLocked	= false;
		isEnding	= false;
		
		goalP		= 0;
		currentP	= 0;
		
		Choir.complete	= false;
		choir.stop		= false;
		
		hasEnded = false;
	}
	
	public void Unready () {
		gameObject.SetActive(false);
		isReady = false;
		isLocked	= false;
		isEnding	= false;
		hasEnded = false;
	}
	
	public void SetP (float p, Vector3 position) {
		if (isLocked) {
			// While locked the goal only rises: with goalP 0.6, SetP(0.4) keeps 0.6.
			p = Mathf.Max(goalP, p);
		}
		
		goalP = p;
		
		// A zero position keeps the last saved one.
		if (position != Vector3.zero)
			savePosition = position;
	}
	
	/// <summary>
	/// Maps currentP to overlay and spinner alpha and to choir volume. Music quieting reaches 1 at
	/// currentP 0.5. Above 0.1 each tile's nextV face is scrubbed to currentP * 2, capped at 0.99,
	/// so 0.3 shows 0.6; otherwise it is scrubbed to 0.
	/// </summary>
	void ApplyP () {
		whiteness.color.a = currentP;
		whiteness.Commit();
		
		SetSpinnerAlpha(currentP);
		
		spinner.position = savePosition + Vector3.forward * 10;
		
		VoMusic.volumeQuiet = Mathf.Min(1, currentP * 2);
		
		choir.volume = currentP;
		
		for (int i = 0; i < Threes.gridLength; i++) {
			Slot currentSlot = Threes.GetSlot(Threes.TwoDeeCur(i));
			
			if (currentSlot.value < 3) continue;
			if (currentSlot.tile == null) continue;
			
			AnimTile currentTile = currentSlot.tile as AnimTile;
			
			if (currentP > 0.1f) {
				bool playing = currentTile.PlayAnimation("nextV");
				
				if (playing)
					currentTile.faceAnim.GotoP(Mathf.Min(currentP * 2.0f, 0.99f));
			} else {
				bool playing = currentTile.PlayAnimation("nextV");
				if (playing) currentTile.faceAnim.GotoP(0);
			}
		}
	}
	
	public void Begin () {
		StartCoroutine(BeginCo());
	}
	
	IEnumerator BeginCo () {
		Threes.finishTime = DateTime.Now;
		
		// With isEnding set, Update stops easing and this loop eases instead. It exits only once
		// currentP passes 0.95, which needs goalP above that; it then snaps to 1.
		isEnding		= true;
		choir.stop		= true;
		doneSpinning	= false;
		
		card.trans.position = savePosition + Vector3.up * 15 - Vector3.forward * 50;
		card.trans.position = new Vector3(card.trans.position.x, card.trans.position.y, -526);
		spinner		.localPosition = new Vector3(0,0, 60);
		
		card.sprite.color = Color.black;
		card.sprite.SetTexture("end_6144Card");
		card.sprite.Commit();
		
		while (currentP < 0.95f) {
			currentP = Mathf.Lerp(currentP, goalP, Time.deltaTime * 5);
			
			ApplyP();
			
			yield return null;
		}
		
		currentP = 1;
		ApplyP();
		
		// Hiding the prefab card lets GetCard hand it out.
		prefabCard.sprite.visible = false;
		
		// One extra card is instantiated into the pool each frame until the choir completes.
		while (!Choir.complete) {
			yield return null;
			ReserveCard();
		}
		
		// now watch the card fly
		VoAudio.Play(endingJingle, 0.5f, true);
		
		// The card flies to the origin at its own depth over 2 seconds while growing to 1.4.
		float flyTime = 2;
		float t = 0;
		
		Vector3 startPos = card.trans.position;
		Vector3 endPos = Vector3.zero + Vector3.forward * startPos.z;
		
		while (t < flyTime) {
			t += Time.deltaTime;
			float p = Mathf.Clamp01(VoHelp.Smooth(t / flyTime, 1));
			
			card.sprite.transform.position = Vector3.Lerp(startPos, endPos, p);
			card.sprite.scale = Vector2.Lerp(Vector2.one, new Vector2(1,1) * 1.4f, p);
			card.sprite.Commit();
			
			yield return null;
		}
		
		// now show the card
		
		float flipTime = 0.2f;
		t = 0;
		
		// Flip: scaleX shrinks to 0 in 0.2 seconds, the texture swaps, then it grows back over
		// another 0.2 seconds.
		while (t < flipTime) {
			t += Time.deltaTime;
			float p = Mathf.Clamp01(VoHelp.Smooth(t / flipTime, 1));
			
			card.sprite.scaleX = (1 - p) * 1.4f;
			card.sprite.Commit();
			
			yield return null;
		}
		
		card.sprite.SetTexture("end_finalCard");
		card.sprite.Commit();
		
		t = 0;
		
		while (t < flipTime) {
			t += Time.deltaTime;
			float p = Mathf.Clamp01(VoHelp.Smooth(t / flipTime, 1));
			
			card.sprite.scaleX = p * 1.4f;
			card.sprite.Commit();
			
			yield return null;
		}
		
		float whiteTime = 2;
		
		t = 0;
		
		// Tint goes from black to white over 2 seconds, then the card shrinks from 1.4 to 0.8 over
		// 1.5 seconds.
		while (t < whiteTime) {
			t += Time.deltaTime;
			float p = Mathf.Clamp01(VoHelp.Smooth(t / whiteTime, 1));
			
			card.sprite.color = Color.Lerp(Color.black, Color.white, p);
			card.sprite.Commit();
			
			yield return null;
		}
		
		yield return new WaitForSeconds(1);
		
		float scaleTime = 1.5f;
		
		t = 0;
		
		while (t < scaleTime) {
			t += Time.deltaTime;
			float p = Mathf.Clamp01(VoHelp.Smooth(t / scaleTime, 1));
			
			card.sprite.scale = Vector2.one * Mathf.Lerp(1.4f, 0.8f, p);
			card.sprite.Commit();
			
			yield return null;
		}
		
		yield return new WaitForSeconds(0.5f);
		
		// Spun cards start one unit behind the big card, and each later generation sits one unit
		// deeper.
		float depth = card.trans.position.z + 1;
		
		float dist	= 150;
		float scale	= 0.6f;
		
		// Two 6144 cards orbit at radius 150 from angles plus and minus π/2, turning at 2 radians
		// per second. A second later, four 3072 cards move from those spots to angles ±0.2π and
		// ±0.8π.
		StartCoroutine(SpinCard(6144, scale, new Vector3(0, 0, 0), new Vector3(Mathf.PI * 0.5f, dist, 2), depth));
		StartCoroutine(SpinCard(6144, scale, new Vector3(0, 0, 0), new Vector3(Mathf.PI * -.5f, dist, 2), depth));
		
		yield return new WaitForSeconds(1);
		
		depth++;
		
		StartCoroutine(SpinCard(3072, scale, new Vector3(Mathf.PI * 0.5f, dist, 2), new Vector3( Mathf.PI * 0.2f, dist, 2), depth));
		StartCoroutine(SpinCard(3072, scale, new Vector3(Mathf.PI * 0.5f, dist, 2), new Vector3( Mathf.PI * 0.8f, dist, 2), depth));
		StartCoroutine(SpinCard(3072, scale, new Vector3(Mathf.PI * -.5f, dist, 2), new Vector3(-Mathf.PI * 0.2f, dist, 2), depth));
		StartCoroutine(SpinCard(3072, scale, new Vector3(Mathf.PI * -.5f, dist, 2), new Vector3(-Mathf.PI * 0.8f, dist, 2), depth));
		
		yield return new WaitForSeconds(1);
		
		// Each 3072 card starts a recursive halving split, with shareWith 8 and its own fan angle.
		StartCoroutine(Split(3072, scale, new Vector3( Mathf.PI * 0.2f, dist, 2), depth, 2, 8, 0));
		StartCoroutine(Split(3072, scale, new Vector3( Mathf.PI * 0.8f, dist, 2), depth, 2, 8, Mathf.PI * 0.5f));
		StartCoroutine(Split(3072, scale, new Vector3(-Mathf.PI * 0.2f, dist, 2), depth, 2, 8, Mathf.PI * -.5f));
		StartCoroutine(Split(3072, scale, new Vector3(-Mathf.PI * 0.8f, dist, 2), depth, 2, 8, Mathf.PI));
		
		yield return new WaitForSeconds(5);
		
		// After 5 seconds all orbiting cards drop. The card rises 300 units and regrows to 1.4
		// while small cards rain from 70% of camera height every 0.1 to 0.25 seconds.
		doneSpinning = true;
		
		t = 0;
		
		startPos = endPos;
		endPos += Vector3.up * 300;
		
		float timer = 0;
		
		float fallY = GameCamera.GetHeight() * 0.7f;
		float fallX = GameCamera.GetWidth() * 0.5f;
		
		while (t < flyTime) {
			t += Time.deltaTime;
			float p = Mathf.Clamp01(VoHelp.Smooth(t / flyTime, 1));
			
			card.sprite.transform.position = Vector3.Lerp(startPos, endPos, p);
			card.sprite.scale = Vector2.one * Mathf.Lerp(0.8f, 1.4f, p);
			card.sprite.Commit();
			
			timer -= Time.deltaTime;
			
			if (timer <= 0) {
				StartCoroutine(FallCard(new Vector3(UnityEngine.Random.Range(-fallX, fallX), fallY, depth)));
				timer = UnityEngine.Random.Range(0.1f, 0.25f);
			}
			
			yield return null;
		}
		
		yield return new WaitForSeconds(0.4f);
		
		GameObject endGO = EndGameMenu.Load();
		
		EndGameMenu menu = endGO.GetComponent<EndGameMenu>();
		menu.Activate(null);
	}
	
	public void End () {
		StartCoroutine(EndCo());
	}
	
	IEnumerator EndCo () {
		hasEnded = true;
		
		Vector3 spinnerPos = spinner.position;
		
		// Unburn all burnt tiles and flip them to the top value
		for (int i = 0; i < Threes.gridLength; i++) {
			Slot currentSlot = Threes.GetSlot(Threes.TwoDeeCur(i));
			if (currentSlot.value < 3)			continue;
			if (currentSlot.tile == null)		continue;
			
			AnimTile currentTile = currentSlot.tile as AnimTile;
			
			if (!currentTile.burnt)		continue;
			
			currentTile.burnt = false;
			currentTile.SetBlackness(0);
			currentTile.Flip(12288);
		}
		
		// Clearing the lock lets later SetP calls lower the goal again.
		isLocked = false;		
		
		Threes.I.EndGamePreCount(false);
		
		Vector3 startPos = card.trans.position;
		Vector3 endPos = startPos + Vector3.up * 1000;
		
		float fadeTime = 1;
		
		float t = 0;
		
		while (t < fadeTime) {
			t += Time.deltaTime;
			float p = Mathf.Clamp01(VoHelp.Smooth(t / fadeTime, 1));
			
			// Progress falls from 1 to 0 over one second as the card flies up 1000 units.
			currentP = 1 - p;
			ApplyP();
			card.trans.position = Vector3.Lerp(startPos, endPos, p);
			
			// ApplyP moves the spinner relative to savePosition, so its starting position is
			// restored each frame.
			spinner.position = spinnerPos;
			
			yield return null;
		}
		
		Unready();
	}
	
	IEnumerator Split (int value, float scale, Vector3 startInfo, float depth, float speed, int shareWith, float overrideAngle = -1) {
		// Each level halves the value, goes one unit deeper and scales by 0.9. The radius grows by
		// 110 * (scale + 0.2): from a 0.6 start that is 0.54 and 150 + 81.4 = 231.4.
		value /= 2;
		depth++;
		scale *= 0.9f;
		speed *= 0.5f;
		
		float dist 	= startInfo.y + 110 * (scale + 0.2f);
		// An overrideAngle of -1 means the angle comes from startInfo.x.
		float angle	= overrideAngle == -1 ? startInfo.x : overrideAngle;
		
		// With shareWith 8 the fan step is π/8; above 16 it doubles to 2π/shareWith.
		float angleMod = (shareWith <= 16 ? 1 : 2) * Mathf.PI / shareWith;
		
		// From 3072 the values run 1536, 768 and so on down to 12; the next halving, 6, ends the
		// chain.
		if (value < 12) yield break;
		
		// Spit out two and split both again
		if (shareWith < 64) {
			yield return new WaitForSeconds(UnityEngine.Random.Range(0.0f, 0.1f));
			StartCoroutine(SpinCard(value, scale, startInfo, new Vector3(angle + angleMod, dist, 2), depth));
			yield return new WaitForSeconds(UnityEngine.Random.Range(0.0f, 0.1f));
			StartCoroutine(SpinCard(value, scale, startInfo, new Vector3(angle - angleMod, dist, 2), depth));
			
			// There is no pause at the smallest value, 12.
			if (value > 12) yield return new WaitForSeconds(0.8f);
			
			StartCoroutine(Split(value, scale, new Vector3(angle + angleMod, dist, 2), depth, speed, shareWith * 2));
			StartCoroutine(Split(value, scale, new Vector3(angle - angleMod, dist, 2), depth, speed, shareWith * 2));
		
		// Spit some out and split again
		} else {
			StartCoroutine(SpinCard(value, scale, startInfo, new Vector3(angle - angleMod, dist, 2), depth));
			
			if (value > 12) yield return new WaitForSeconds(0.8f);
			
			StartCoroutine(Split(value, scale, new Vector3(angle - angleMod, dist, 2), depth, speed, shareWith));
		}
	}
	
	/// <summary>
	/// Adds a parented copy to the pool ahead of time so GetCard rarely needs to instantiate during
	/// the animation.
	/// </summary>
	void ReserveCard () {
		EndingCard newCard	= (EndingCard) GameObject.Instantiate(prefabCard);
		newCard.trans.parent = transform;
		endCards.Add(newCard);
	}
	
	/// <summary>
	/// Returns the first pooled card whose sprite is hidden, or else instantiates and pools a new
	/// one.
	/// </summary>
	EndingCard GetCard () {
		EndingCard newCard = null;
		
		// find a hidden, usable card
		foreach (EndingCard each in endCards) {
			if (!each.sprite.visible) {
				newCard = each;
				break;
			}
		}
		
		// no hidden cards found, so make new one
		if (newCard == null) {
			newCard	= (EndingCard) GameObject.Instantiate(prefabCard);
			endCards.Add(newCard);
		}
		
		return newCard;
	}
	
	/// <summary>
	/// Places a card at its start orbit point with the texture for value. For 1 second it eases
	/// toward its moving goal, with the rate rising from 5 to 30 times deltaTime, then tracks the
	/// orbit until doneSpinning. Its last frame's movement becomes the starting velocity of a fall
	/// to y -1000. After that the card is removed and destroyed unless it is the prefab.
	/// </summary>
	IEnumerator SpinCard (
		int value,
		float scale,
		Vector3 startInfo,
		Vector3 goalInfo,
		float depth
	) {
		EndingCard	 useCard	= GetCard();
		
		useCard.trans.position		= GetPosition(startInfo, depth);
		
		useCard.sprite.scale		= Vector2.one * scale;
		useCard.sprite.SetTexture("end_" + value + "Card");
		useCard.sprite.visible		= true;
		useCard.sprite.Commit();
		
		Vector3 lastPos		= useCard.trans.position;
		Vector3 deltaPos	= Vector3.zero;
		
		float flyTime = 1;
		float t = 0;
		while (t < flyTime && !doneSpinning) {
		
			t += Time.deltaTime;
			
			float p = Mathf.Clamp01(VoHelp.Smooth(t / flyTime, 1));
			
			useCard.trans.position = Vector3.Lerp(
				useCard.trans.position,
				GetPosition(goalInfo, depth),
				Time.deltaTime * Mathf.Lerp(5, 30, p)
			);
			
			deltaPos = useCard.trans.position - lastPos;
			
			lastPos = useCard.trans.position;
			
			yield return null;
		}
		
		while (!doneSpinning) {
			useCard.trans.position = GetPosition(goalInfo, depth);
			
			deltaPos = useCard.trans.position - lastPos;
			
			lastPos = useCard.trans.position;
			
			yield return null;
		}
		
		Vector3 velocity = deltaPos;
		
		while (useCard.trans.position.y > -1000) {
			// Velocity is in units per frame and loses 20 times deltaTime each frame.
			velocity -= Vector3.up * Time.deltaTime * 20;
			
			useCard.trans.position += velocity;
			
			yield return null;
		}
		
		if (useCard != prefabCard) {
			endCards.Remove(useCard);
			GameObject.Destroy(useCard.gameObject);
		}
	}
	
	/// <summary>
	/// Drops a small 3 card from pos, with a random starting velocity of up to 5 units per frame on
	/// x and y, under the same gravity as SpinCard.
	/// </summary>
	IEnumerator FallCard (Vector3 pos) {
		EndingCard	 useCard	= GetCard();
		
		useCard.trans.position		= pos;
		
		useCard.sprite.scale		= Vector2.one * 0.2f;
		useCard.sprite.SetTexture("end_3Card");
		useCard.sprite.visible		= true;
		useCard.sprite.Commit();
		
		Vector3 velocity = new Vector3(UnityEngine.Random.Range(-5.0f, 5.0f), UnityEngine.Random.Range(-5.0f, 5.0f), 0);
		
		while (useCard.trans.position.y > -1000) {
			velocity -= Vector3.up * Time.deltaTime * 20;
			
			useCard.trans.position += velocity;
			
			yield return null;
		}
		
		if (useCard != prefabCard) {
			endCards.Remove(useCard);
			GameObject.Destroy(useCard.gameObject);
		}
	}
	
	/// <summary>
	/// angleInfo holds the start angle in x, the radius in y and the angular speed in radians per
	/// second in z. At Time.time 0, (π/2, 150, 2) gives (0, 150, depth).
	/// </summary>
	Vector3 GetPosition (Vector3 angleInfo, float depth) {
		float angle = angleInfo.x + Time.time * angleInfo.z;
		
		float dist	= angleInfo.y;
		
		return new Vector3(
			Mathf.Cos(angle) * dist,
			Mathf.Sin(angle) * dist,
			depth
		);
	}
	
	public void LockIn () {
		isLocked = true;
	}
	
	void Update () {
		// The spinner turns 10 degrees per second.
		spinner.rotation = Quaternion.AngleAxis(Time.time * 10, Vector3.forward);
		
		if (!isEnding) {
			currentP = Mathf.Lerp(currentP, goalP, Time.deltaTime * 5);
			ApplyP();
		}
	}
	
	/// <summary>
	/// Reports the Beyond achievement on Android, GearVR and Amazon builds; other build types only
	/// log.
	/// </summary>
	void GetAchievement () {
		Debug.Log("BEYOND");
		
		if (BuildManager.type == BuildType.ANDROID || BuildManager.type == BuildType.GEARVR) {
			VoSingleton<GooglePlayData>.I.ReportAchievement("Beyond", 100);
		} else if (BuildManager.type == BuildType.AMAZON) {
			VoSingleton<GameCircleData>.I.ReportAchievement("Beyond", 100);
		}
	}
	
	void SetSpinnerAlpha (float a) {
		foreach (TwoDeeSprite each in spinnerPieces) {
			each.color.a = a;
			each.Commit();
		}
	}
}
