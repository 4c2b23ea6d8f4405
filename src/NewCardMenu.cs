/*
 * Announces a newly reached tile rank, shown by HandleUpgrade for rank 5 and up outside the
 * tutorial. Activate builds the card tile and shadow under slider once, fills in the localized
 * name and bio, blocks board moves, and starts the whitening fade and slide-in. After the
 * slide-in, Update lets a drag preview the card along one axis. A release past 0.3 of the screen,
 * a release flick or Escape calls Done, which fades out and slides the card off that way. FadeOut
 * re-enables moves and deactivates once the particles die; the fadingOut flag gates Update and
 * cancels a running FadeOut if Activate runs again.
 */
using UnityEngine;
using System.Collections;

public class NewCardMenu : Menu
{
	public TwoDeeSprite whiteness;
	public Transform slider;
	public Transform cardPosition;
	public LetterSpacer nameText;
	public LocalizedText nameLocalizedText;
	public LetterSpacer explainText;
	public LocalizedText explainLocalizedText;
	public LetterSpacer swipeText;
	public ParticleSystem fx;
	public float fxWarmUp = 3f;
	public float fadeTime;
	public float fadeOutTime;
	public float slideTime;
	[System.NonSerialized]
	public AnimTile tile;
	private TileShadow shadow;
	public int rank =1;
	public string[] descriptions;
	
	/// <summary>
	/// Starts true so Update ignores input until the first Activate.
	/// </summary>
	private bool fadingOut = true;
	public EmoteType idleEmote;
	public bool disableAllButtons;
	
	/// <summary>
	/// Resting position of the slider, captured in Awake and used as the preview origin.
	/// </summary>
	private Vector3 slidePosition;
	private bool slideReady;
	/// <summary>
	/// Drag offsets as fractions of screen width and height; one axis is active at a time, clamped
	/// to ±1.
	/// </summary>
	private float previewX;
	private float previewY;
	private bool sliding;
	
	public static GameObject Load()
	{
		GameObject go = Loader.I.GetGameObject("Menus/NewCard");
		return go;
	}
		
	public static void HandleUpgrade(int newRank)
	{
		if (!Tutorial.IsActive() && newRank >= 5)
		{
			GameObject go = NewCardMenu.Load();
			NewCardMenu menu = go.GetComponent<NewCardMenu>();
			menu.rank = newRank;
			menu.Activate();
		}
	}

	void Awake()
	{
		Loader.I.RegisterGameObject("Menus/NewCard",gameObject);
		Threes.I.ui.newCardMenu = this;
		Vector3 pos = transform.position;
		// Centers x and y and keeps z.
		pos.x = pos.y = 0f;
		transform.position = pos;

		slidePosition = slider.position;

		// One Activate creates the tile and shadow, then the menu is hidden; the button lock
		// Activate sets is released.
		Activate();
		Deactivate();
		disableAllButtons = false;
	}
	
	public override void Activate(Menu deactivate = null)
	{
		base.Activate();
		
		fadingOut = false;
		
		// Tile and shadow are created once and parented to slider, so they move with it.
		if(tile == null)
		{
			tile = Instantiate(Threes.I.prefabs.tilePrefab) as AnimTile;
			tile.transform.position = cardPosition.position;
			tile.transform.parent = slider;
			tile.inUse = true;

			shadow = Object.Instantiate(FaceLayout.I.shadowPrefab) as TileShadow;
			shadow.trans.position = cardPosition.position;
			shadow.trans.parent = slider;
		}

		tile.SetValue(Threes.GetValue(rank));
		tile.PlayAnimation("smile",1f,false);
				
		explainLocalizedText.SetTranslation("Characters_"+Threes.GetValue(rank)+"_Bio");
		nameLocalizedText.SetTranslation("\""+Localizer.I.GetTranslation("Characters_"+Threes.GetValue(rank)+"_Name")+"\"");
				
		// Board moves stay blocked until FadeOut restores them.
		Threes.canMove = false;
		fx.Stop();
		fx.Clear();

		swipeText.SetAlpha(0f);

		StartCoroutine(FadeIn());
		StartCoroutine(SlideIn());
		
		disableAllButtons = true; // prevent double clicked buttons
	}
	
	IEnumerator FadeIn()
	{
		whiteness.color.a = 0f;
		whiteness.Commit();
		
		// On a short board the 1 s delay is skipped; SlideIn also skips the particles and fanfare.
		if(!Threes.shortBoard)
			yield return new WaitForSeconds(1f);
		
		float t = 0f;
		while(t< fadeTime)
		{
			t += Time.deltaTime;
			float p = VoHelp.Smooth(Mathf.Clamp01(t / fadeTime));
			whiteness.color.a = p*0.5f;
			whiteness.Commit();
						
			yield return null;
		}
	}

	IEnumerator SlideIn()
	{
		slideReady = false;
		// The slide starts 100 units above offscreen position 1, at the resting z.
		Vector3 startPos = GameCamera.GetOffscreenPosition(1) + Vector3.up*100;
		Vector3 endPos = slidePosition;
		startPos.z = endPos.z;
		slider.position = startPos;
			
		if(!Threes.shortBoard)
			yield return new WaitForSeconds(1f);
		
		if(!Threes.shortBoard) {
			fx.Simulate(fxWarmUp);
			fx.Play();
		
			VoAudio.Play(Threes.I.sound.fanfare,1f,true);
		}
		float t = 0f;
		while(t< slideTime)
		{
			t += Time.deltaTime;
			float p = Mathf.Clamp01(t / slideTime);
			
			p = VoHelp.Blerp(0f,1f,VoHelp.Smooth(p),
			               0f,1.1f,0f,0.5f);
			
			slider.position = VoHelp.FreeLerp(startPos,endPos,p);
			
			yield return null;
		}
		
		
		// Drag state is reset before input is accepted.
		previewX = 0;
		previewY = 0;
		sliding = false;
		
		slideReady = true;
		
		// Started by name so Done can stop it with StopCoroutine by string.
		StartCoroutine("FadeTextIn");

		// Idles until FadeOut re-enables moves: bounces the tile while this rank's smile plays and
		// restarts the smile when it ends.
		while(!Threes.canMove)
		{
			if(!tile.bouncing)
			{
				if(tile.GetAnimation() == "ani_rank"+rank+"_smile")
					tile.Bounce();
			}
			
			if(!tile.IsPlaying())
			{
				tile.PlayAnimation("smile",1f,false);
				
			}
			yield return null;
		}
	}
	
	IEnumerator FadeTextIn()
	{
		float t = 0f;
		while(t< fadeTime)
		{
			t += Time.deltaTime;
			float p = VoHelp.Smooth(Mathf.Clamp01(t / fadeTime));
			swipeText.SetAlpha(p);
			
			yield return null;
		}
	}
	
	IEnumerator FadeOut()
	{
		fadingOut = true;
		
		float t = 0f;
		while(t< fadeOutTime)
		{
			t += Time.deltaTime;
			float p = VoHelp.Smooth(Mathf.Clamp01(t / fadeOutTime));
			swipeText.SetAlpha(1-p);
			whiteness.color.a = (1f-p)*0.5f;
			whiteness.Commit();
			
			yield return null;
			
			// Stops if Activate ran again during the fade.
			if(!fadingOut)
				yield break;
		}
		
		// Moves come back as the fade ends; Deactivate waits until the particle system is no
		// longer alive.
		Threes.canMove = true;
		tile.bouncing = false;
		
		while(fx.IsAlive())
		{
			yield return 0;
			if(!fadingOut)
				yield break;
		}
		Deactivate();
	}

	IEnumerator SlideOut(Vector3 moveDir)
	{
		disableAllButtons = false;
		slideReady = false;
		
		Vector3 startPos = slider.position;
		// The target is one screen width or height away in the swipe direction; (1,0) moves it
		// right by GetDistX().
		Vector3 endPos = startPos + new Vector3(moveDir.x * GetDistX(),moveDir.y * GetDistY(),0);

		float t = 0f;
		while(t < 0.2f)
		{
			t += Time.deltaTime;
			float p = Mathf.Clamp01(t / 0.2f);

			slider.position = VoHelp.FreeLerp(startPos,endPos,p);
			yield return null;
		}
	}
	
	
	public override void Update()
	{
		base.Update();
		
		if(fadingOut)
			return;
		
		#region snap
		bool performSnap = false;
		Vector2 moveDir = Vector2.zero;
		
		bool showPreviewArrow = false;

		TouchArray slides = VoInput.GetSlides();
		bool movedSlide = false;
		Vector2 midTouchDirection = Vector2.zero;
		
		// Before the slide-in ends, any slide is consumed and ignored.
		if(!slideReady)
		{
			if(slides.Count()>0)
			{
				VoInput.Consume(slides.Get(0));
			}
			return;
		}
		
		if(slides.Count()>0)
		{
			Slide s = slides.Get(0) as Slide;
			movedSlide = s.moved;
			// Drag is measured in screen fractions; a drag of half the width to the right gives
			// (0.5, 0).
			midTouchDirection = VoInput.WorldPos(s.curPos)-VoInput.WorldPos(s.startPos);
			midTouchDirection.x /= GetDistX();
			midTouchDirection.y /= GetDistY();
		}
		
		if(movedSlide)
		{
			if(!sliding)
			{
				// The first moved frame locks the axis to the larger component.
				if(Mathf.Abs(midTouchDirection[0])>Mathf.Abs(midTouchDirection[1]))
				{
					previewX = midTouchDirection[0];
					previewY = 0;
				}
				else
				{
					previewX = 0;
					previewY = midTouchDirection[1];
				}
			}
			
			if(Mathf.Abs(previewX) > Mathf.Abs(previewY))
			{
				bool posX = previewX>0;
				
				previewX = midTouchDirection[0];
				// The sign is kept: a drag begun rightward and pulled back left stops at 0.001,
				// never below, and at most 1.
				previewX = Mathf.Clamp(previewX,posX?0.001f:-1f,posX?1f:-0.001f);
			}
			else
			{
				bool posY = previewY>0;
				previewY = midTouchDirection[1];
				previewY = Mathf.Clamp(previewY,posY?0.001f:-1f,posY?1f:-0.001f);
			}
			sliding = true;
		}
		else
		{
			float mag = Mathf.Max(Mathf.Abs(previewX),Mathf.Abs(previewY));

			// On release, an offset above 0.3 snaps the card off in that axis's sign.
			if(sliding && mag > 0.3f)
			{
				if(Mathf.Abs(previewX) > Mathf.Abs(previewY))
				{
					moveDir = new Vector2(Mathf.Sign(previewX),0);
				}
				else
				{
					moveDir = new Vector2(0,Mathf.Sign(previewY));
				}
				
				performSnap = true;
			}
	
			if(!performSnap)
			{
				// Otherwise the offset eases back; at 60 fps each frame keeps about two thirds of
				// it.
				previewX = Mathf.Lerp(previewX,0f,Time.deltaTime * 20f);
				previewY = Mathf.Lerp(previewY,0f,Time.deltaTime * 20f);
			}
			
			if(sliding)
				showPreviewArrow = true;
			
			sliding = false;
		}		
		#endregion
		
		float previewMag = Mathf.Max(Mathf.Abs(previewX),Mathf.Abs(previewY));
		showPreviewArrow = showPreviewArrow || previewMag > 0.4f;
		
		slider.transform.position = slidePosition + new Vector3(previewX * GetDistX(),previewY * GetDistY(),0);
		
		if (!performSnap) {
			
			TouchArray flicks = VoInput.GetFlicks();
			int flickCount = flicks.Count();
			if(flickCount > 0)
			{
				//a flick was made
				Flick f = flicks.Get(0) as Flick;
				
				// Only a flick reported on release counts, its larger axis giving the direction.
				if(f.onRelease)
				{
					if(Mathf.Abs(f.dir.x) > Mathf.Abs(f.dir.y))
					{
						moveDir = new Vector2(Mathf.Sign(f.dir.x),0);
					}
					else
					{
						moveDir = new Vector2(0,Mathf.Sign(f.dir.y));
					}
					performSnap = true;
				}
				
			}
		}

		if (performSnap) {
			Done(moveDir);
		} else if (activated && Input.GetKeyDown (KeyCode.Escape) && !GameCamera.moving) {
			Done(new Vector2 (-1,0));
		}
	}

	float GetDistX()
	{
		return GameCamera.GetWidth();
	}

	float GetDistY()
	{
		return GameCamera.GetHeight();
	}

	private void Done(Vector2 swipedDir)
	{
		// Stops the text fade so FadeOut alone drives the swipe text alpha.
		StopCoroutine("FadeTextIn");
		StartCoroutine(FadeOut());
		StartCoroutine(SlideOut(swipedDir));
	}
}
