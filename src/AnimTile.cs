/*
 * Draws a numbered card face from layered sprites, sets the face art from a value, blinks the
 * pupils on a random timer, darkens on demand, plays named face animations and flips in two
 * halves. SetValue turns a value into a rank and lays out the sprites. SetSprite then picks gold,
 * dead or normal textures and the face height. InitTextures binds the back, num, pupil, thickness
 * and hug sprites from the sprites array, and the later methods use those sprites. Ranks above
 * Threes.kMaxSupportedTiles get blank layout data and the final-card art.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AnimTile : Tile
{
	/// <summary>
	/// Blinks show the blink pupils for kBlinkDuration after real time passes nextBlink, and the
	/// next blink is then scheduled 2 to 10 seconds later.
	/// </summary>
	private const float kBlinkDuration = 0.15f;
	private const float kMinBlinkTime = 2f;
	private const float kMaxBlinkTime = 10f;

	/// <summary>
	/// Index layout of sprites: 0 back, 1 num, 2 and 3 pupils, items from 4 upward, and the last
	/// five are reserved for the hug sprites and the thickness strip.
	/// </summary>
	public int numSprites;
	
	public TwoDeeSprite[] sprites;
	public TwoDeeSprite pivot;

	/// <summary>
	/// This is 1 or 2 for values 1 and 2, which get rank 0, and 0 otherwise; SetSprite uses it to
	/// choose the rankA or rankB face.
	/// </summary>
	private int nonrank;
	private Color numColor = Color.black;
	
	private float nextBlink;

	[NonSerialized]
	public bool blinking;
	
	private float flipTime = 0.1f;
	
	/// <summary>
	/// This is set once sprites[0] shows the final card from another atlas, so the next SetValue
	/// restores the face atlas before drawing.
	/// </summary>
	private bool resetAtlas;
	/// <summary>
	/// This holds the darkness last applied by SetBlackness; SetValue clears it when it is above
	/// zero.
	/// </summary>
	private float blackP;
	
	/// <summary>
	/// These maps are static and built lazily on first lookup, so all tiles share them.
	/// </summary>
	public static Dictionary <string, int> layoutLookup;
	public static Dictionary <string, int> animationLookup;
	
	[NonSerialized]
	public bool flipped;
	
	/// <summary>
	/// This is the value last applied; -1 makes the next SetValue run even if the value repeats,
	/// which FlipCo relies on.
	/// </summary>
	[NonSerialized]
	public int oldV = -1;
	
	[NonSerialized]
	public bool burnt;
	
	public void Awake()
	{
		InitTextures();
	}

	void OnEnable()
	{
		PaletteSwapper.PaletteSwapped += OnPaletteSwapped;
	}

	void OnDisable()
	{
		PaletteSwapper.PaletteSwapped -= OnPaletteSwapped;
	}
	
	/// <summary>
	/// After a palette swap the atlases are rebound, and the number and shadow colours are
	/// reapplied.
	/// </summary>
	void OnPaletteSwapped(PaletteType paletteType)
	{
		InitTextures();
		RefreshColors();
	}

	/// <summary>
	/// Binding works backwards from numSprites; for example, with 12 sprites the thickness is 11,
	/// hugHandF 10, hugArmF 9, hugHandB 8 and hugArmB 7.
	/// </summary>
	public void InitTextures()
	{
		pivot.SetAtlas(FaceLayout.GetAtlasIndex());
		face.SetAtlas(FaceLayout.GetAtlasIndex());
		
		foreach (TwoDeeSprite sprite in sprites)
		{
			sprite.SetAtlas(FaceLayout.GetAtlasIndex());
		}
		
		back = sprites[0];
		num = sprites[1];
		pupilL = sprites[2];
		pupilR = sprites[3];
		
		thickness = sprites[numSprites - 1];
		thickness.alignX = TwoDeeAlign.CENTER;
		thickness.alignY = TwoDeeAlign.CENTER;
		thickness.SetTexture("threes_cardThickness");
		
		hugHandF = sprites[numSprites - 2];
		hugHandF.alignX = TwoDeeAlign.POSITIVE;
		
		hugArmF = sprites[numSprites - 3];
		hugArmF.alignX = TwoDeeAlign.POSITIVE;
		
		hugHandB = sprites[numSprites - 4];
		hugHandB.alignX = TwoDeeAlign.POSITIVE;
		
		hugArmB = sprites[numSprites - 5];
		hugArmB.alignX = TwoDeeAlign.POSITIVE;
	}
	
	/// <summary>
	/// The current alpha of num is kept so a running fade survives the recolour; gold uses the
	/// high-card palette colour, while dead and normal both use numColor.
	/// </summary>
	private void RefreshColors()
	{
		float oldAlpha = num.color.a;
		
		if (isGold)
		{
			num.color = PaletteColors.GetColor(ThreesColor.COLOR_HIGHCARD);
			num.color.a = oldAlpha;
			num.Commit();
		}
		else if (isDead)
		{
			num.color = numColor;
			num.color.a = oldAlpha;
			num.Commit();
		}
		else
		{
			num.color = numColor;
			num.color.a = oldAlpha;
			num.Commit();
		}
		
		shadow.sprite.color = Color.white;
		shadow.sprite.Commit();
	}
	
	/// <summary>
	/// p goes from 0 to 1 and lerps each sprite toward black from its base colour: high-card for
	/// num, white for the rest. While the ending is locked but not ended, darkness can only rise,
	/// so with blackP 0.6 a call with 0.2 stays at 0.6.
	/// </summary>
	public void SetBlackness(float p)
	{
		if (Ending.isLocked && !Ending.hasEnded)
		{
			p = Mathf.Max(p, blackP);
		}
		
		blackP = p;
		
		foreach (TwoDeeSprite sprite in sprites)
		{
			Color thisColor = sprite == num ? PaletteColors.GetColor(ThreesColor.COLOR_HIGHCARD) : Color.white;
			sprite.color = Color.Lerp(thisColor, Color.black, p);
			sprite.Commit();
		}
		
		Color realColor = Color.Lerp(Color.white, Color.black, p);
		faceAnim.GetSprite().color = realColor;
		faceAnim.GetSprite().Commit();
		
		shadow.sprite.color = realColor;
		shadow.sprite.Commit();
	}

	/// <summary>
	/// Blinking runs only for living, non-gold tiles with a rank. After the window ends, the normal
	/// pupils come back and a new time is drawn. Inside the window the blink textures are set once,
	/// and the blinking flag stops them being reset every frame.
	/// </summary>
	public override void Update ()
	{
		base.Update();

		if (!isDead && !isGold && rank > 0)
		{
			float now = Time.realtimeSinceStartup;
			
			if (now > nextBlink + kBlinkDuration)
			{
				FaceLayout.FaceData data = GetData();
				pupilL.SetTexture(data.pupilNormal);
				pupilR.SetTexture(data.pupilNormal);
	
				nextBlink = now + UnityEngine.Random.Range(kMinBlinkTime, kMaxBlinkTime);
				blinking = false;
			}
			else if (now > nextBlink && !blinking)
			{
				FaceLayout.FaceData data = GetData();
				pupilL.SetTexture(data.pupilBlink);
				pupilR.SetTexture(data.pupilBlink);
				
				blinking = true;
			}
		}
	}
	
	/// <summary>
	/// The tile leaves its old slot and clears the target slot, shrinking any other tile in it.
	/// Without a slot, a nonzero rigVal is used and an EMPTY rigType counts as NUMBER; any type
	/// other than NUMBER returns here and leaves the face unchanged.
	/// </summary>
	public override void SetSlot(Slot newSlot, int rigVal = 0, SlotType rigType = SlotType.EMPTY)
	{
		if (slot != null && slot.tile == this)
		{
			slot.tile = null;
		}
		
		if (newSlot != null && newSlot.tile != null)
		{
			if (newSlot.tile != this)
			{
				newSlot.tile.Shrink();
			}
			
			newSlot.tile = null;
		}
		
		slot = newSlot;
		counting = false;
		
		SlotType useType = SlotType.EMPTY;
		int useValue = 0;
		
		if (slot != null)
		{
			useValue = slot.value;
			useType = slot.type;
			
			slot.tile = this;
		}
		else if (rigVal != 0)
		{
			useValue = rigVal;
			useType = rigType == SlotType.EMPTY ? SlotType.NUMBER : rigType;
		}
		
		if (useType != SlotType.NUMBER)
		{
			return;
		}
		
		SetValue(useValue);
		SetSprite();
	}

	public void SetValue(int v)
	{
		if (v == oldV)
		{
			return;
		}
		
		if (blackP > 0)
		{
			SetBlackness(0);
		}
		
		if (resetAtlas)
		{
			sprites[0].SetAtlas(FaceLayout.GetAtlasIndex());
			resetAtlas = false;
		}
		
		// Values 1 and 2 hide every layered sprite and place only the face with the back layout of
		// data[0]; SetSprite later gives it the A or B texture.
		if (v == 1)
		{
			rank = 0;
			nonrank = 1;
			isGold = false;
			
			foreach (TwoDeeSprite sprite in sprites)
			{
				sprite.visible = false;
			}

			OwnData(face, VoSingleton<FaceLayout>.I.data[0].back);
		}
		else if (v == 2)
		{
			rank = 0;
			nonrank = 2;
			isGold = false;
			
			foreach (TwoDeeSprite sprite in sprites)
			{
				sprite.visible = false;
			}

			OwnData(face, VoSingleton<FaceLayout>.I.data[0].back);
		}
		else
		{
			rank = Threes.GetRank(v);
			nonrank = 0;

			FaceLayout.FaceData data = GetData();
			OwnData(face, data.face, true);
			OwnData(sprites[0], data.back);
			OwnData(sprites[1], data.num);
			OwnData(sprites[2], data.pupilL);
			OwnData(sprites[3], data.pupilR);

			// Ranks past the supported range show end_finalCard from ThreesAtlasPre, raised 27
			// units, and they switch to a white number.
			if (rank > Threes.kMaxSupportedTiles)
			{
				resetAtlas = true;
				sprites[0].SetTexture("ThreesAtlasPre", "end_finalCard");
				sprites[0].transform.localPosition = Vector3.up * 27f;
				sprites[0].visible = true;
				sprites[0].Commit();
			}
			
			numColor = rank > Threes.kMaxSupportedTiles ? Color.white : Color.black;
			num.color = numColor;
			
			// j counts only the items that exist, so item sprites are packed from index 4 without
			// gaps; items marked exists, missing, exists land on sprites 4 and 5, and every later
			// index up to numSprites is hidden.
			int j = 0;
			
			for (int i = 0; i < data.items.Length; i++)
			{
				if (!data.items[i].exists)
				{
					continue;
				} 
				
				OwnData(sprites[4 + j], data.items[i], false, false, true);
				
				++j;
			}
			
			for (int i = 4 + j; i < numSprites; i++)
			{
				sprites[i].visible = false;
			}
		}
		
		faceAnim.Clear();
		oldV = v;
		// Setting nextBlink to now makes Update blink on the next frame, so each new value opens
		// with a blink that lasts kBlinkDuration.
		nextBlink = Time.realtimeSinceStartup;
		blinking = false;
	}
	
	/// <summary>
	/// Items on a dead tile get the _dead texture, and a face keeps its current texture. A flip
	/// mirrors the x position and negates scaleX, which GetFacing reads back as -1.
	/// </summary>
	public void OwnData(TwoDeeSprite sprite, FaceLayout.LayoutData data, bool face = false, bool flip = false, bool item = false)
	{
		sprite.visible = data.exists;
			
		if (!data.exists)
		{
			return;
		}
		
		if (item && isDead)
		{
			sprite.SetTexture(data.sprite + "_dead");
		}
		else if (!face)
		{
			sprite.SetTexture(data.sprite);
		}
		
		if (!flip)
		{
			sprite.trans.localPosition = data.position;
			sprite.scaleX = data.scaleX;
			sprite.scaleY = data.scaleY;
			sprite.alignX = data.alignX;
			sprite.alignY = data.alignY;
		}
		else
		{
			Vector3 flippedLocalPosition = data.position;
			flippedLocalPosition.x = -flippedLocalPosition.x;
			sprite.trans.localPosition = flippedLocalPosition;			
			sprite.scaleX = -data.scaleX;
			sprite.scaleY = data.scaleY;
			sprite.alignX = data.alignX;
			sprite.alignY = data.alignY;
		}
	}
	
	public void SetSprite()
	{
		if (rank > 0 && rank <= Threes.kMaxSupportedTiles)
		{
			FaceLayout.FaceData data = GetData();
			
			if (isGold)
			{
				num.color = Threes.I.colors.twoColor;
				num.Commit();
				
				pupilL.SetTexture(data.pupilGold);
				pupilR.SetTexture(data.pupilGold);
				back.SetTexture(data.backNormal);
			}
			else if (isDead)
			{
				num.color = numColor;
				num.Commit();
				
				pupilL.SetTexture(data.pupilDead);
				pupilR.SetTexture(data.pupilDead);
				back.SetTexture(data.backDead);
			}
			else
			{
				num.color = numColor;
				num.Commit();
				
				pupilL.SetTexture(data.pupilNormal);
				pupilR.SetTexture(data.pupilNormal);
				back.SetTexture(data.backNormal);
			}
			
			// RefreshColors sets the number colour again while keeping its alpha. The chain below
			// maps backType to faceHeight; rank12 and unknown types get 0, and unknown types are
			// also logged.
			RefreshColors();
			
			// Hard-coding is baaaaad, but this works as a proxy so deadlines can be met.
			if (data.backType == "threes_ranks123")
			{
				faceHeight = 40f;
			}
			else if (data.backType == "threes_ranks456")
			{
				faceHeight = 63f;
			}
			else if (data.backType == "threes_ranks78")
			{
				faceHeight = 82f;
			}
			else if (data.backType == "threes_rank9")
			{
				faceHeight = 100f;
			}
			else if (data.backType == "threes_rank10")
			{
				faceHeight = 122f;
			}
			else if (data.backType == "threes_rank11")
			{
				faceHeight = 155f;
			}
			else if (data.backType == "threes_rank12")
			{
				faceHeight = 0f;
			}
			else
			{
				faceHeight = 0f;
				Debug.Log("UNFOUND FACE: " + data.backType);
			}
		}
		else
		{
			// For example, nonrank 2 on a dead tile gives threes_rankBdead.
			face.color = Color.white;
			face.SetTexture("threes_rank" + (nonrank == 1 ? "A" : "B") + (isDead ? "dead" : string.Empty));
			faceHeight = 0f;
		}
	
	}

	
	public override void MakeGold(bool highest, bool force = false)
	{
		// Gold needs the highest rank, gold not switched off, and a rank above 1 unless force is
		// set.
		isGold = highest && !Threes.noGold && (rank > 1 || force);
		SetSprite();
	}
	
	public override bool PlayAnimation(string aniName, float timeScale = 1f, bool flip = false)
	{
		if (rank <= 0 || rank > Threes.kMaxSupportedTiles)
		{
			faceAnim.Stop();
			return false;
		}
		
		// Changing flip direction clears the animation before it is set up again.
		if (flip != flipped)
		{
			faceAnim.Clear();
		}
		
		SetupAnimation(aniName, flip);
		faceAnim.Play(timeScale);
		
		return true;
	}

	/// <summary>
	/// The dictionary indexer throws for unknown names; the index orders differ from
	/// GetAnimationIndex, so idle is 5 here but 1 there.
	/// </summary>
	public static int GetLayoutIndex(string index)
	{
		if (layoutLookup == null)
		{
			layoutLookup = new Dictionary <string, int>();
			
			layoutLookup["back"]	= 0;
			layoutLookup["face"]	= 1;
			layoutLookup["num"]		= 2;
			layoutLookup["pupilL"]	= 3;
			layoutLookup["pupilR"]	= 4;
			layoutLookup["idle"]	= 5;
			layoutLookup["dead"]	= 6;
			layoutLookup["nextH"]	= 7;
			layoutLookup["nextV"]	= 8;
			layoutLookup["noise"]	= 9;
			layoutLookup["smile"]	= 10;
		}
		
		return layoutLookup[index];
	}
	
	public static int GetAnimationIndex(string index)
	{
		if (animationLookup == null)
		{
			animationLookup = new Dictionary <string, int>();
			
			animationLookup["dead"]		= 0;
			animationLookup["idle"]		= 1;
			animationLookup["nextH"]	= 2;
			animationLookup["nextV"]	= 3;
			animationLookup["noise"]	= 4;
			animationLookup["smile"]	= 5;
		}
		
		return animationLookup[index];
	}
	
	public override void SetupAnimation(string aniName, bool flip = false)
	{
		if (rank <= 0 || rank > Threes.kMaxSupportedTiles)
		{
			faceAnim.Stop();
			return;
		}
		
		flipped = flip;
		
		// Layout data is indexed by rank minus one, while animations use rank, both clamped to the
		// supported maximum; rank 3 with idle gives ani_rank3_idle.
		FaceLayout.FaceData data = VoSingleton<FaceLayout>.I.data[Mathf.Min(rank - 1, Threes.kMaxSupportedTiles - 1)];
		FaceLayout.LayoutData layout = data.allLayouts[GetLayoutIndex(aniName)];
		
		Threes.Animations ani = Threes.I.animations[Mathf.Min(rank, Threes.kMaxSupportedTiles)];
		
		OwnData(face, layout, true, flip);
		
		faceAnim.animationName = "ani_rank" + Mathf.Min(rank, Threes.kMaxSupportedTiles) + "_" + aniName;
		faceAnim.numFrames = ani.allData[GetAnimationIndex(aniName)];
	}
	
	private FaceLayout.FaceData GetData()
	{
		// Unsupported high ranks get fresh default layouts and an empty item list rather than an
		// index into the face data.
		if (rank > Threes.kMaxSupportedTiles)
		{
			return new FaceLayout.FaceData
			{
				back = new FaceLayout.LayoutData(),
				face = new FaceLayout.LayoutData(),
				num = new FaceLayout.LayoutData(),
				pupilL = new FaceLayout.LayoutData(),
				pupilR = new FaceLayout.LayoutData(),
				items = new FaceLayout.LayoutData[0],
				idle = new FaceLayout.LayoutData(),
				dead = new FaceLayout.LayoutData(),
				nextH = new FaceLayout.LayoutData(),
				nextV = new FaceLayout.LayoutData(),
				noise = new FaceLayout.LayoutData(),
				smile = new FaceLayout.LayoutData()
			};
		}
		
		return VoSingleton<FaceLayout>.I.data[Mathf.Min(rank - 1, Threes.kMaxSupportedTiles - 1)];
	}
	
	public override void GotoAnimationP(float p)
	{
		if (rank <= 0 || rank > Threes.kMaxSupportedTiles)
		{
			faceAnim.Stop();
			return;
		}
		
		faceAnim.GotoP(p);
	}
	
	public string GetAnimation()
	{
		return faceAnim.animationName;
	}
	
	public float GetP()
	{
		return faceAnim.GetP();
	}
	
	public int GetFacing()
	{
		// Mathf.Sign returns 1 for zero, so only a negative scaleX reads as -1.
		return (int)Mathf.Sign(face.scaleX);
	}
	
	public bool IsPlaying()
	{
		return faceAnim.isPlaying;
	}
	
	/// <summary>
	/// The unflipped noise animation is set up before the source is attached.
	/// </summary>
	public void AttachAudio(AudioSource source)
	{
		SetupAnimation("noise");
		
		faceAnim.AttachAudio(source);
	}
	
	/// <summary>
	/// which is -1 for the left pupil, 1 for the right and 0 for both. p reaches full travel at one
	/// third; for example 0.2 becomes 0.6 before smoothing. A moving pupil slides toward x of 49 or
	/// -49 and fades over the last 5 percent, while the other moves a quarter (rank 6) or half the
	/// way toward it and stays opaque.
	/// </summary>
	public void MovePupil(int which, float p)
	{
		if (rank == 0)
		{
			return;
		}
		
		FaceLayout.FaceData data = GetData();
		p = VoHelp.Smooth(Mathf.Clamp01(p * 3f));

		if (which == -1 || which == 0)
		{
			Vector3 v1 = data.pupilL.position;
			Vector3 v2 = data.pupilL.position;
			v2.x = -49;
			sprites[2].trans.localPosition = Vector3.Lerp(v1, v2, p);
			sprites[2].color.a = 1f - VoHelp.Delerp(0.95f, 1f, p);
			sprites[2].Commit();
			
			if (which == -1)
			{
				float interp = rank == 6 ? 0.25f : 0.5f;
				v1 = data.pupilR.position;
				v2 = Vector3.Lerp(v1, data.pupilL.position, interp);
				sprites[3].trans.localPosition = Vector3.Lerp(v1, v2, p);
				sprites[3].color.a = 1f;
				sprites[3].Commit();
			}
		}		
		
		if (which == 1 || which == 0)
		{
			Vector3 v1 = data.pupilR.position;
			Vector3 v2 = data.pupilR.position;
			v2.x = 49;
			sprites[3].trans.localPosition = Vector3.Lerp(v1, v2, p);
			sprites[3].color.a = 1f - VoHelp.Delerp(0.95f, 1f, p);
			sprites[3].Commit();

			if (which == 1)
			{
				float interp = rank == 6 ? 0.25f : 0.5f;
				v1 = data.pupilL.position;
				v2 = Vector3.Lerp(v1, data.pupilR.position, interp);
				sprites[2].trans.localPosition = Vector3.Lerp(v1, v2, p);
				sprites[2].color.a = 1f;
				sprites[2].Commit();
			}
		}
	}

	public override void Flip(int otherValue, bool setDead = false)
	{
		StartCoroutine(FlipCo(otherValue, setDead));
	}
	
	/// <summary>
	/// An ending piece starts the ending and burns instead of flipping. Otherwise pivot scaleX
	/// shrinks to 0 over flipTime while the thickness strip grows from the left. At the midpoint
	/// the new value and gold state are applied, living cards join Threes.newCards and the hug
	/// sprites are hidden; the second half opens the card while the strip shrinks on the right.
	/// </summary>
	public IEnumerator FlipCo(int otherValue, bool setDead)
	{
		if (endingPiece)
		{
			Threes.I.ending.Begin();
			endingPiece = false;
			burnt = true;
			SetPosition();
			yield break;
		}

		flipping = true;
		
		float t = 0f;
		
		while (t < flipTime)
		{
			t += Time.deltaTime;
			float p = Mathf.Clamp01(VoHelp.Smooth(t / flipTime));
			
			pivot.scaleX = 1f - p;
			
			float thickP = Mathf.Clamp01(VoHelp.Delerp(0, 1, p));
			thickness.trans.localPosition = Vector3.forward * 10f + -Vector3.right * (1f - thickP) * 50f;
			thickness.visible = thickP > 0;
			thickness.scaleX = thickP;
			thickness.scaleY = Mathf.Lerp(0.9f, 1f, Mathf.Clamp01(VoHelp.Delerp(thickP, 0f, 0.5f)));
			thickness.Commit();
			
			yield return null;
		}
		
		isDead = setDead;
		
		oldV = -1;
		SetValue(otherValue);
		SetSprite();

		if (!Threes.noGold && !isDead)
		{
			MakeGold(Threes.I.GetHighestRank() == Threes.GetRank(otherValue));
		}
		
		if (!isDead)
		{
			Threes.newCards.Add(this);
		}

		hugArmF.visible = false;
		hugArmB.visible = false;
		hugHandF.visible = false;
		hugHandB.visible = false;
		
		t = 0f;
		
		while (t < flipTime)
		{
			t += Time.deltaTime;
			float p = Mathf.Clamp01(VoHelp.Smooth(t / flipTime));
			
			pivot.scaleX = p;
			
			float thickP = 1f - Mathf.Clamp01(VoHelp.Delerp(0, 1, p));
			thickness.trans.localPosition = Vector3.forward * 10f + Vector3.right * (1f - thickP) * 50f;
			thickness.visible = thickP > 0;
			thickness.scaleX = thickP;
			thickness.scaleY = Mathf.Lerp(0.9f, 1f, Mathf.Clamp01(VoHelp.Delerp(thickP, 0f, 0.5f)));
			thickness.Commit();
			
			yield return null;
		}
		
		flipping = false;
	}
	
}
