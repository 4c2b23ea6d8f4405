using UnityEngine;
using System;

/// <summary>
/// Pooled card, base of AnimTile and ArtTile. Threes links it to a Slot and moves it between
/// slots. The root sits on its slot; every animation offsets or scales containerTrans, which
/// Threes.SpawnTile resets.
/// </summary>
public class Tile : MonoBehaviour {
	private const float kMoveTime = 0.1f;
	private const float kSpawnTime = 0.2f;
	private const float kAppearTime = 0.15f;
	private const float kBounceTime = 0.3f;
	private const float kBounceSize = 0.15f;
	private const float kShrinkTime = 0.1f;
	private const float kFlipTime = 0.2f;
	private const float kSquish = 0.1f;
	private const float kDepthStep = 0.1f;
	
	public Transform containerTrans;
	public TwoDeeSprite face;
	public TwoDeeAnimation faceAnim;
	public TileShadow shadow;
	
	[NonSerialized] public TwoDeeSprite back;
	[NonSerialized] public TwoDeeSprite num;
	[NonSerialized] public TwoDeeSprite pupilL;
	[NonSerialized] public TwoDeeSprite pupilR;
	[NonSerialized] public TwoDeeSprite thickness;
	[NonSerialized] public TwoDeeSprite hugArmF;
	[NonSerialized] public TwoDeeSprite hugArmB;
	[NonSerialized] public TwoDeeSprite hugHandF;
	[NonSerialized] public TwoDeeSprite hugHandB;
	
	[NonSerialized] public Slot slot;
	[NonSerialized] public bool inUse;
	[NonSerialized] public bool isDead;
	[NonSerialized] public bool isGold;
	[NonSerialized] public int rank;
	[NonSerialized] public bool bouncing;
	[NonSerialized] public bool counting;
	[NonSerialized] public bool endingPiece;
	[NonSerialized] public bool flipping;
	[NonSerialized] public float faceHeight;
	
	private int index;
	
	// Progress values run from 0 to 1; 1 means at rest.
	private Vector3 offsetFrom;
	private float offsetT = 1f;
	private float offsetTime = kMoveTime;
	private float appearT = 1f;
	private float appearWait;
	private float bounceT = 1f;
	private float shrinkT = -1f;
	private float flipT = 1f;
	private int flipValue;
	private bool flipDead;
	
	private bool previewed;
	private Vector3 previewOffset;
	private Vector3 previewScale = Vector3.one;
	private bool endingPreview;
	
	// A wrapping tile lands on the far edge, whose tile has not moved away yet when this one
	// commits, so it is linked in Update.
	private Slot wrapSlot;
	
	/// <summary>
	/// The pool index sets a small depth step, so two cards never share a depth.
	/// </summary>
	public void Initialize(int index) {
		this.index = index;
		inUse = false;
	}
	
	/// <summary>
	/// Back to the pool: unlinked, every animation stopped, hidden.
	/// </summary>
	public void Hide() {
		if (slot != null && slot.tile == this) {
			slot.tile = null;
		}
		slot = null;
		wrapSlot = null;
		inUse = false;
		isGold = false;
		bouncing = false;
		counting = false;
		endingPiece = false;
		flipping = false;
		offsetFrom = Vector3.zero;
		offsetT = 1f;
		appearT = 1f;
		appearWait = 0f;
		bounceT = 1f;
		shrinkT = -1f;
		flipT = 1f;
		previewed = false;
		endingPreview = false;
		gameObject.SetActive(false);
	}
	
	public void Refresh() {
		SetSlot(slot);
	}
	
	public void GotoCoords(Vector2 coords) {
		gameObject.SetActive(true);
		transform.localPosition = CoordsToLocal(coords);
		offsetFrom = Vector3.zero;
		offsetT = 1f;
		previewed = false;
		Apply();
	}
	
	public void SetPosition() {
		GotoCoords(slot.coords);
	}
	
	public void Appear(float p) {
		gameObject.SetActive(true);
		appearT = p;
		appearWait = 0f;
		Apply();
	}
	
	public void AppearDelay(float delay) {
		gameObject.SetActive(true);
		appearT = 0f;
		appearWait = delay;
		Apply();
	}
	
	/// <summary>
	/// Slides in from one slot beyond the edge it enters by, i.e. against the move direction.
	/// instant places it at once.
	/// </summary>
	public void Spawn(Vector2 dir, bool instant) {
		gameObject.SetActive(true);
		appearT = 1f;
		appearWait = 0f;
		if (!instant) {
			offsetFrom = -SlotStep(dir);
			offsetT = 0f;
			offsetTime = kSpawnTime;
		}
		Apply();
	}
	
	/// <summary>
	/// commit false previews the move at progress p (1 = a full slot); blocked tiles only lean and
	/// squash. commit true runs after ApplyShift: a moving tile goes to the next slot in dir and
	/// is linked to it with SetSlot, which shows the merged value and shrinks the tile it
	/// replaces. An exiting tile shrinks away.
	/// </summary>
	public void Shift(Vector2 dir, MoveResult move, float p, bool commit) {
		bool moving = move != MoveResult.SQUISH && move != MoveResult.MERGE_SQUISH;
		
		if (!commit) {
			float q = Mathf.Clamp01(p);
			previewOffset = SlotStep(dir) * q * (moving ? 1f : kSquish);
			previewScale = Vector3.one;
			if (!moving) {
				if (dir.x != 0) {
					previewScale.x = 1f - kSquish * q;
				} else {
					previewScale.y = 1f - kSquish * q;
				}
			}
			previewed = true;
			
			// A merge past 6144 fades the screen and darkens the card as the drag goes on.
			bool ending = move == MoveResult.MERGE_SHIFT && MergesPastTop(dir);
			if (ending || endingPreview) {
				PreviewEnding(ending ? q : 0f, ending ? Threes.GetSlot(Threes.Wrap(slot.coords, dir)).sprite.position : Vector3.zero);
			}
			endingPreview = ending;
			return;
		}
		
		previewed = false;
		
		if (!moving) {
			offsetFrom = containerTrans.localPosition;
			offsetT = 0f;
			offsetTime = kMoveTime;
			return;
		}
		
		if (move == MoveResult.EXIT || move == MoveResult.SHRINK) {
			endingPreview = false;
			Shrink();
			return;
		}
		
		endingPreview = false;
		
		Vector3 from = transform.localPosition + containerTrans.localPosition;
		Slot dest = Threes.GetSlot(Threes.Wrap(slot.coords, dir));
		if (move == MoveResult.WRAP) {
			if (slot.tile == this) {
				slot.tile = null;
			}
			slot = null;
			wrapSlot = dest;
		} else {
			SetSlot(dest);
		}
		
		transform.localPosition = CoordsToLocal(dest.coords);
		offsetFrom = move == MoveResult.WRAP ? -SlotStep(dir) : from - transform.localPosition;
		offsetT = 0f;
		offsetTime = kMoveTime;
		
		// ApplyShift has already stored the merged value, which the card turns over to show. A
		// card made past 6144 stays dark and flips as the ending piece, which starts the ending.
		if (move == MoveResult.MERGE_SHIFT) {
			if (Ending.isReady && Threes.GetRank(dest.value) > Threes.kMaxSupportedTiles) {
				PreviewEnding(1f, dest.sprite.position);
				endingPiece = true;
			}
			Flip(dest.value);
		}
	}
	
	public void Bounce() {
		bouncing = true;
		bounceT = 0f;
	}
	
	/// <summary>
	/// Shrinks away, then goes back to the pool. The slot is freed at once.
	/// </summary>
	public void Shrink() {
		if (slot != null && slot.tile == this) {
			slot.tile = null;
		}
		shrinkT = 0f;
	}
	
	public virtual void Update() {
		float dt = Time.deltaTime;
		
		if (appearWait > 0f) {
			appearWait -= dt;
		} else if (appearT < 1f) {
			appearT = Mathf.Min(1f, appearT + dt / kAppearTime);
		}
		
		if (offsetT < 1f) {
			offsetT = Mathf.Min(1f, offsetT + dt / offsetTime);
		}
		
		if (bounceT < 1f) {
			bounceT = Mathf.Min(1f, bounceT + dt / kBounceTime);
			if (bounceT >= 1f) {
				bouncing = false;
			}
		}
		
		// The value changes halfway, while the card is edge-on.
		if (flipT < 1f) {
			bool firstHalf = flipT < 0.5f;
			flipT = Mathf.Min(1f, flipT + dt / kFlipTime);
			if (firstHalf && flipT >= 0.5f) {
				isDead = flipDead;
				SetSlot(slot, flipValue);
			}
			if (flipT >= 1f) {
				flipping = false;
			}
		}
		
		if (wrapSlot != null && wrapSlot.tile == null) {
			SetSlot(wrapSlot);
			wrapSlot = null;
		}
		
		if (endingPreview && !previewed) {
			PreviewEnding(0f, Vector3.zero);
			endingPreview = false;
		}
		
		if (shrinkT >= 0f) {
			shrinkT += dt / kShrinkTime;
			if (shrinkT >= 1f) {
				Hide();
				return;
			}
		}
		
		Apply();
		previewed = false;
	}
	
	public virtual void SetSlot(Slot newSlot, int rigVal = 0, SlotType rigType = SlotType.EMPTY) {
		if (slot != null && slot.tile == this) {
			slot.tile = null;
		}
		
		slot = newSlot;
		counting = false;
		
		if (slot != null) {
			slot.tile = this;
			rank = Threes.GetRank(slot.value);
		} else {
			rank = Threes.GetRank(rigVal);
		}
	}
	
	public virtual void MakeGold(bool highest, bool force = false) {
		isGold = highest && !Threes.noGold;
	}
	
	/// <summary>
	/// Turns the card over: it narrows to nothing, takes otherValue (its slot's value when
	/// linked), then widens again.
	/// </summary>
	public virtual void Flip(int otherValue, bool setDead = false) {
		flipping = true;
		flipT = 0f;
		flipValue = otherValue;
		flipDead = setDead;
	}
	
	/// <summary>
	/// A plain card has no face animation, so nothing starts.
	/// </summary>
	public virtual bool PlayAnimation(string aniName, float timeScale = 1f, bool flip = false) {
		return false;
	}
	
	public virtual void SetupAnimation(string aniName, bool flip = false) {
	}
	
	public virtual void GotoAnimationP(float p) {
	}
	
	private bool MergesPastTop(Vector2 dir) {
		if (!Ending.isReady) {
			return false;
		}
		Slot target = Threes.GetSlot(Threes.Wrap(slot.coords, dir));
		return slot.value >= 3 && target.value >= 3 && Threes.GetRank(slot.value + target.value) > Threes.kMaxSupportedTiles;
	}
	
	private void PreviewEnding(float p, Vector3 position) {
		AnimTile animTile = this as AnimTile;
		if (animTile) {
			animTile.SetBlackness(p);
		}
		Threes.I.ending.SetP(p, position);
	}
	
	private Vector3 CoordsToLocal(Vector2 coords) {
		return (Vector3)Threes.CoordsToWorld(coords) - Vector3.forward * index * kDepthStep;
	}
	
	private static Vector3 SlotStep(Vector2 dir) {
		return new Vector3(dir.x * Threes.I.kSlotWidth, dir.y * Threes.I.kSlotHeight, 0f);
	}
	
	private void Apply() {
		float s = VoHelp.SmoothOut(Mathf.Clamp01(appearT));
		s *= 1f + Mathf.Sin(bounceT * Mathf.PI) * kBounceSize;
		if (shrinkT >= 0f) {
			s *= 1f - Mathf.Clamp01(shrinkT);
		}
		
		Vector3 scale = Vector3.one * s;
		scale.x *= Mathf.Abs(1f - 2f * flipT);
		Vector3 position = Vector3.Lerp(offsetFrom, Vector3.zero, VoHelp.Smooth(offsetT));
		
		if (previewed) {
			position += previewOffset;
			scale.x *= previewScale.x;
			scale.y *= previewScale.y;
		}
		
		containerTrans.localPosition = position;
		containerTrans.localScale = scale;
	}
}
