/*
 * Game-over screen. It shows plaques, frees unused assets, and on Android builds listens for
 * cloud-data loads. When a load arrives, it re-activates itself so the plaques are shown again.
 * Retry starts a new game under the midgame menu, GC opens the platform's leaderboards, and Menu
 * or Escape go to the main menu.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GameOverMenu : Menu
{
	public MainMenu mainMenu;
	public MidgameMenu midMenu;
	
	public PlaqueSupply plaques;
	
	public override void	Activate(Menu deactivate)
	{
		base.Activate(deactivate);
		plaques.ShowPlaques(transform, true);
		
		// Unloads unused assets and forces a garbage collection on every activation.
		Resources.UnloadUnusedAssets();
		GC.Collect();
		
		if (BuildManager.type == BuildType.Android_Amazon || BuildManager.type == BuildType.Android_Google)
		{
			// Removing before adding leaves a single subscription, even across repeated
			// activations, including those from CloudUpdatedEvent.
			VoSingleton<GooglePlayData>.I.CloudDataLoaded -= CloudUpdatedEvent;
			VoSingleton<GooglePlayData>.I.CloudDataLoaded += CloudUpdatedEvent;
		}
		else if (BuildManager.type == BuildType.Android_Kindle)
		{
			VoSingleton<GameCircleData>.I.CloudDataLoaded -= CloudUpdatedEvent;
			VoSingleton<GameCircleData>.I.CloudDataLoaded += CloudUpdatedEvent;
		}
	}
	
	public override void	Deactivate()
	{
		base.Deactivate();
		plaques.HidePlaques();
		
		// Unsubscribed so that a hidden menu is not re-activated by a cloud load.
		if (BuildManager.type == BuildType.Android_Amazon || BuildManager.type == BuildType.Android_Google)
			VoSingleton<GooglePlayData>.I.CloudDataLoaded -= CloudUpdatedEvent;
		else if (BuildManager.type == BuildType.Android_Kindle)
			VoSingleton<GameCircleData>.I.CloudDataLoaded -= CloudUpdatedEvent;
	}
	
	public override void	OnPress(string	button)
	{
		switch(button)
		{
		case "Retry":
			midMenu.Activate(this);
			VoSingleton<Threes>.I.StartGame(true);
			midMenu.ShowBar();
			break;
        case "GC":
            if(BuildManager.type == BuildType.Android_Amazon || BuildManager.type == BuildType.Android_Google)
			{
				VoSingleton<GooglePlayData>.I.ShowLeaderboard("BaseModeScore");
			}
			else if(BuildManager.type == BuildType.Android_Kindle)
			{
				VoSingleton<GameCircleData>.I.ShowLeaderboards();
			}
			
			break;
		case "Menu":
			mainMenu.Activate(this);
			break;
		}
	}
	
	public override void Update()
	{
		base.Update();
		
		if (activated && Input.GetKeyDown(KeyCode.Escape) && !GameCamera.moving)
		{
			OnPress("Menu");
		}
	}
	
	private void CloudUpdatedEvent(List<object> keys)
	{
		// Re-runs Activate with no menu to deactivate, so the plaques are shown again.
		Activate(null);
	}
}
