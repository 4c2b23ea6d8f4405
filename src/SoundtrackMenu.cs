/*
 * Pressing "Soundtrack" records a departure checkpoint and opens the album page; other buttons do
 * nothing.
 */
using UnityEngine;

public class SoundtrackMenu : Menu
{
	public override void OnPress (string button)
	{
		switch(button)
		{
		case "Soundtrack":
			VoBinding.Checkpoint("Departure","Soundtrack");
			Application.OpenURL("http://music.soundtrack-artist.example/album/threes-ost");
			break;
		}
	}
}
