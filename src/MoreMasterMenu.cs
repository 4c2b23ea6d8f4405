/*
 * Update first lets the base class handle the button presses, then closes everything if any page
 * has deactivated itself. It then turns the first slide into a page turn and eases pages towards
 * the current page. page, drag and the axis flags persist between frames and are reset on Activate
 * and on each release.
 */
using UnityEngine;

/// <summary>
/// The menus after a scored game: pageMenus (game over, records, stats) side by side under pages,
/// one screen width apart. A horizontal drag past a quarter of the screen, or a horizontal flick,
/// turns to the next page. Leaving any page (Retry, Menu) closes the whole menu.
/// </summary>
public class MoreMasterMenu : Menu
{
	/// <summary>
	/// A fraction of the screen width: with a view 6 units wide, a drag longer than 1.5 units turns
	/// the page.
	/// </summary>
	private const float kTurnDistance = 0.25f;

	public Transform pages;
	public Menu[] pageMenus;
	public int challengePage = 1;

	[System.NonSerialized]
	public bool onChallengeMenu;

	[System.NonSerialized]
	public bool slidingHoriz;

	private bool slidingVert;
	private int page;
	private float drag;

	public static MoreMasterMenu Load()
	{
		GameObject go = VoSingleton<Loader>.I.GetGameObject("Menus/MoreMaster");
		return go.GetComponent<MoreMasterMenu>();
	}

	void Awake()
	{
		VoSingleton<Loader>.I.RegisterGameObject("Menus/MoreMaster", gameObject);
		// Uses the base version, so only this object is hidden and the page menus are left as they
		// are.
		base.Deactivate();
	}

	public override void Activate(Menu deactivate = null)
	{
		base.Activate(deactivate);

		float width = GameCamera.GetWidth();
		for (int i = 0; i < pageMenus.Length; i++)
		{
			Transform pageTrans = pageMenus[i].transform;
			Vector3 pos = pageTrans.localPosition;
			// Page i sits i widths to the right, so moving pages to -page × width centres that
			// page.
			pos.x = i * width;
			pageTrans.localPosition = pos;
			pageMenus[i].Activate(null);
		}

		page = 0;
		drag = 0f;
		slidingHoriz = false;
		slidingVert = false;
		onChallengeMenu = page == challengePage;

		Vector3 pagesPos = pages.localPosition;
		pagesPos.x = 0f;
		pages.localPosition = pagesPos;
	}

	public override void Deactivate()
	{
		for (int i = 0; i < pageMenus.Length; i++)
		{
			if (pageMenus[i].activated)
			{
				pageMenus[i].Deactivate();
			}
		}
		base.Deactivate();
	}

	public override void Update()
	{
		base.Update();

		for (int i = 0; i < pageMenus.Length; i++)
		{
			// A page that deactivated itself (Retry, Menu) closes the whole menu through the
			// overridden Deactivate.
			if (!pageMenus[i].activated)
			{
				Deactivate();
				return;
			}
		}

		float width = GameCamera.GetWidth();

		bool touching = false;
		TouchArray slides = VoInput.GetSlides();
		if (slides.Count() > 0)
		{
			Slide slide = slides.Get(0) as Slide;
			touching = slide.state != SlideState.END;

			// The first movement decides the drag's axis until the finger lifts.
			if (slide.moved && !slidingHoriz && !slidingVert)
			{
				Vector2 dir = slide.curPos - slide.startPos;
				slidingHoriz = Mathf.Abs(dir.x) > Mathf.Abs(dir.y);
				slidingVert = !slidingHoriz;
			}

			if (slidingHoriz)
			{
				drag = VoInput.WorldPos(slide.curPos).x - VoInput.WorldPos(slide.startPos).x;
			}
		}

		if (!touching)
		{
			if (slidingHoriz)
			{
				int turn = 0;
				if (Mathf.Abs(drag) > width * kTurnDistance)
				{
					// A finger moving left (negative drag) goes to the next page, and moving right
					// goes to the previous one.
					turn = drag < 0f ? 1 : -1;
				}
				else
				{
					TouchArray flicks = VoInput.GetFlicks();
					if (flicks.Count() > 0)
					{
						Flick flick = flicks.Get(0) as Flick;
						if (flick.onRelease && Mathf.Abs(flick.vector.x) > Mathf.Abs(flick.vector.y))
						{
							turn = flick.vector.x < 0f ? 1 : -1;
						}
					}
				}
				// Clamping keeps a turn past the first or last page on that page.
				page = Mathf.Clamp(page + turn, 0, pageMenus.Length - 1);
			}

			slidingHoriz = false;
			slidingVert = false;
			drag = 0f;
		}

		onChallengeMenu = page == challengePage;

		Vector3 pos = pages.localPosition;
		float target = -page * width + drag;
		// While dragging, the pages follow the finger exactly. Otherwise they close deltaTime × 10
		// of the gap each frame, about a sixth at 60 fps.
		pos.x = slidingHoriz ? target : Mathf.Lerp(pos.x, target, Time.deltaTime * 10f);
		pages.localPosition = pos;
	}
}
