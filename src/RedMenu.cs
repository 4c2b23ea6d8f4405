/*
 * Shows a card whose main and toggle texts are chosen by PaletteSwapper.firstRed and secondRed.
 * Awake registers and centers it, then activates and deactivates it once. Activate slides the card
 * in while the background whitens and board moves are blocked. Update then reads slides and flicks
 * as a drag preview on one axis. A snap, flick or Escape calls Done, which slides the card off,
 * re-enables moves, begins the tutorial if it isn't complete, and destroys the object.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class RedMenu : Menu
{
	public Transform slider;
	public float slideTime;
	
	public LetterSpacer swipeText;
	public TwoDeeSprite whiteness;
	
	private Vector3 slidePosition;
	private bool slideReady;
	private float previewX;
	private float previewY;
	private bool sliding;
	
	public GameObject mainText;
	public GameObject toggleText;
	
	public static GameObject Load()
	{
		GameObject go = Loader.I.GetGameObject("Menus/RedMenu");
		return go;
	}
	
	void Awake()
	{
		Loader.I.RegisterGameObject("Menus/RedMenu",gameObject);
		
		Vector3 pos = transform.position;
		pos.x = pos.y = 0f;
		transform.position = pos;
		
		slidePosition = slider.position;
		
		// Only an initial state; Activate overrides it from secondRed.
		if(Localizer.I.GetCurrentLanguage() == Language.English)
		    toggleText.SetActive(true);
		else
		    toggleText.SetActive(false);
		
		Activate();
		Deactivate();
	}
	
	public override void Activate(Menu deactivate = null)
	{
		base.Activate();
		
		swipeText.SetAlpha(0f);
		
		StartCoroutine(SlideIn());
		
		whiteness.color.a = 0f;
		whiteness.Commit();
		
		if(PaletteSwapper.firstRed)
			mainText.SetActive(true);
		else
			mainText.SetActive(false);
		
		if(PaletteSwapper.secondRed)
			toggleText.SetActive(true);
		else
			toggleText.SetActive(false);
	}
	
	IEnumerator SlideIn()
	{
		// Board moves stay blocked until SlideOut ends.
		Threes.canMove = false;
		
		// Cleared so Update processes input for this showing.
		slidingOut = false;
		slideReady = false;
		Vector3 startPos = GameCamera.GetOffscreenPosition(1) + Vector3.up*100;
		Vector3 endPos = slidePosition;
		startPos.z = endPos.z;
		slider.position = startPos;

		float t = 0f;
		while(t< slideTime)
		{
			t += Time.deltaTime;
			float p = Mathf.Clamp01(t / slideTime);
			
			// Whiteness rises linearly to 0.5 alpha, ahead of the eased slide.
			whiteness.color.a = p*0.5f;
			whiteness.Commit();
			
			p = VoHelp.Blerp(0f,1f,VoHelp.Smooth(p),
			               0f,1.1f,0f,0.5f);
			
			slider.position = VoHelp.FreeLerp(startPos,endPos,p);
			
			yield return null;
		}
		
		
		previewX = 0;
		previewY = 0;
		sliding = false;
		
		slideReady = true;
		
		// Started by name so Done can stop it by string.
		StartCoroutine("FadeTextIn");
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
	
	/// <summary>
	/// Set once the exit begins, so Update stops reading input.
	/// </summary>
	private bool slidingOut;
	private float fadeTime = 1f;

	IEnumerator SlideOut(Vector3 moveDir)
	{
		slidingOut = true;
		slideReady = false;

		Vector3 startPos = slider.position;
		// Horizontal exits travel two screen widths, vertical ones one height; (-1,0) moves it
		// left by 2 × GetDistX().
		Vector3 endPos = startPos + new Vector3(moveDir.x * GetDistX() * 2f,moveDir.y * GetDistY(),0);

		float t = 0f;
		while(t < 0.2f)
		{
			t += Time.deltaTime;
			float p = Mathf.Clamp01(t / 0.2f);

			slider.position = VoHelp.FreeLerp(startPos,endPos,p);
			swipeText.SetAlpha(1-p);
			
			whiteness.color.a = (1f-p)*0.5f;
			whiteness.Commit();
			
			yield return null;
		}

		// Moves return only after the exit finishes, and then the object is destroyed.
		Threes.canMove = true;
		
		if(!Threes.completedTutorial)
			Tutorial.I.Begin();

		Destroy(gameObject);
	}
	
	public override void Update()
	{
		base.Update();
		
		if(slidingOut)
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
			// Drag is measured in screen fractions.
			midTouchDirection = VoInput.WorldPos(s.curPos)-VoInput.WorldPos(s.startPos);
			midTouchDirection.x /= GetDistX();
			midTouchDirection.y /= GetDistY();
		}
		
		if(movedSlide)
		{
			// The first moved frame locks the axis to the larger component.
			if(!sliding)
			{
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
				// Clamped so the offset keeps its first sign and stays within ±1.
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
			
			// Released past 0.3 of the screen: snap in that axis's sign.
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
				// Otherwise the offset decays toward zero at rate 20 per second.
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
		StopCoroutine("FadeTextIn");
		StartCoroutine(SlideOut(swipedDir));
	}
}
