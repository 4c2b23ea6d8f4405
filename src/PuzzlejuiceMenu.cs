/*
 * Pressing "Puzzlejuice" records a departure checkpoint and opens an affiliate store link; other
 * buttons do nothing.
 */
using UnityEngine;

public class PuzzlejuiceMenu : Menu
{
	public override void OnPress (string button)
	{
		switch(button)
		{
		case "Puzzlejuice":
			VoBinding.Checkpoint("Departure","Puzzlejuice");
			VoBinding.OpenAffiliate("https://geo.itunes.apple.com/us/app/puzzlejuice/id457273926?at=AFFILIATE_TOKEN");
			break;

		}
	}
}
