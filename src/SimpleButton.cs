/*
 * Turns touch slides into pressed and selected states for one on-screen button, swapping its
 * sprite texture and raising its text while held. Each frame Update builds a world rect around the
 * transform, claims the first slide that hits it and records the claim in the static
 * currentButton. Refresh matches the visuals to touched and releases that claim once touched is
 * false.
 */
using UnityEngine;

public class SimpleButton : MonoBehaviour
{
	/// <summary>
	/// Button holding the current slide; while it is set to another button, Update tests no slides.
	/// </summary>
	public static SimpleButton currentButton;

	public Rect touchRect;

	public string downTexture;

	public string upTexture;

	public Transform text;

	public float textDisplace;

	public bool touchable = true;

	[System.NonSerialized]
	public bool selected;

	[System.NonSerialized]
	public bool disabled;

	[System.NonSerialized]
	public bool touched;

	protected Transform trans;

	[System.NonSerialized]
	public TwoDeeSprite sprite;

	public bool soundless;

	protected Slide usingSlide;

	private bool awoken;

	private Vector3 textStart = Vector3.zero;

	public virtual void Awake()
	{
		if (awoken)
		{
			return;
		}
		awoken = true;
		trans = transform;
		sprite = GetComponent<TwoDeeSprite>();
		disabled = false;
		if (text != null)
		{
			// Kept as an offset so Refresh can place the text relative to the button wherever the
			// button moves.
			textStart = text.position - trans.position;
		}
		Refresh();
	}

	private void OnDisable()
	{
		if (currentButton == this)
		{
			currentButton = null;
		}
	}

	public virtual void Update()
	{
		if (!touchable)
		{
			return;
		}
		NewCardMenu newCardMenu = VoSingleton<Threes>.I.ui.newCardMenu;
		if (newCardMenu != null && newCardMenu.disableAllButtons)
		{
			return;
		}
		// The rect ends up centred on the position plus touchRect's x and y: touchRect (0,0,2,1)
		// at position (5,5) gets centre (6,5.5) minus (1,0.5), so it spans x 4 to 6 and y 4.5 to
		// 5.5, the same box OnDrawGizmos draws.
		Rect rect = touchRect;
		rect.center += (Vector2)trans.position;
		rect.center -= new Vector2(touchRect.width, touchRect.height) * 0.5f;
		bool pressed = false;
		bool claimed = false;
		TouchArray slides = VoInput.GetSlides();
		int slideCount = slides.Count();
		if (currentButton == null || currentButton == this)
		{
			for (int i = 0; i < slideCount; i++)
			{
				Slide slide = slides.Get(i) as Slide;
				// A hit needs the slide to start and stay inside and not be a flick; while
				// Threes.canMove, only the start point counts.
				bool hit = rect.Contains(VoInput.WorldPos(slide.startPos)) && rect.Contains(VoInput.WorldPos(slide.curPos)) && !slide.flick;
				if (Threes.canMove)
				{
					hit = rect.Contains(VoInput.WorldPos(slide.startPos));
				}
				if (hit)
				{
					// Every hitting slide is consumed, but only the first one claims the button.
					slide.consumed = true;
					if (!claimed)
					{
						pressed = true;
						// True only on the frame the claiming slide ends inside the rect, which is
						// also when the click plays.
						selected = slide.state == SlideState.END && rect.Contains(VoInput.WorldPos(slide.curPos));
						claimed = true;
						usingSlide = slide;
						currentButton = this;
						if (selected && !soundless)
						{
							VoAudio.Play(VoSingleton<Threes>.I.sound.click, 0.4f, true);
						}
					}
				}
			}
		}
		if (Threes.canMove)
		{
			TouchArray flicks = VoInput.GetFlicks();
			int c = flicks.Count();
			for (int i = 0; i < c; i++)
			{
				Flick flick = flicks.Get(i) as Flick;
				if (rect.Contains(VoInput.WorldPos(flick.startPos)))
				{
					flick.consumed = true;
				}
			}
		}
		// A disabled button drops its pressed state here and refreshes.
		if (touched && disabled)
		{
			touched = false;
			Refresh();
		}
		// Sound and redraw happen only when the pressed state changes, not on every held frame.
		if (touched != pressed)
		{
			touched = pressed;
			if (touched && !soundless)
			{
				VoAudio.Play(VoSingleton<Threes>.I.sound.deepClick, 0.3f, true);
			}
			Refresh();
		}
	}

	public void SetState(bool down)
	{
		selected = false;
		touched = down;
		Refresh();
	}

	/// <summary>
	/// Refreshes with touched equal to locked, so a locked button shows its down texture, then clears
	/// touched without refreshing again.
	/// </summary>
	public void Lock(bool locked)
	{
		touchable = !locked;
		touched = locked;
		Refresh();
		touched = false;
	}

	public void Refresh()
	{
		if (sprite != null)
		{
			sprite.SetTexture(touched ? downTexture : upTexture);
		}
		if (text != null)
		{
			text.position = trans.position + textStart + Vector3.up * (touched ? textDisplace : 0f);
		}
		if (!touched)
		{
			usingSlide = null;
			if (currentButton == this)
			{
				currentButton = null;
			}
		}
	}

	public void SetData(ButtonData buttonData)
	{
		if (buttonData != null && buttonData.Usable())
		{
			downTexture = buttonData.downTexture;
			upTexture = buttonData.upTexture;
			Refresh();
		}
	}

	private void OnDrawGizmos()
	{
		Vector3 size = new Vector3(touchRect.width, touchRect.height, 0f);
		Gizmos.color = Color.white;
		Gizmos.DrawWireCube(transform.position + (Vector3)touchRect.center - size * 0.5f, size);
	}
}
