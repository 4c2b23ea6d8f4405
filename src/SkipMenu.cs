/*
 * Any press starts a new game, shows the midgame menu and its bar, and ends the tutorial.
 */
using UnityEngine;

public class SkipMenu : Menu
{
	public override void	OnPress(string	button)
	{
		VoSingleton<Threes>.I.StartGame(true);
		VoSingleton<Threes>.I.ui.midMenu.Activate(null);
		VoSingleton<Threes>.I.ui.midMenu.ShowBar();
			
		VoSingleton<Tutorial>.I.End(true);
	}
}
