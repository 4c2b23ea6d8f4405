using UnityEngine;

/// <summary>
/// Shown after the ending's cards have flown; its button lets the ending finish and the board be
/// counted.
/// </summary>
public class EndGameMenu : Menu
{
	public static GameObject Load()
	{
		return Loader.I.GetGameObject("Menus/EndGame");
	}

	void Awake()
	{
		Loader.I.RegisterGameObject("Menus/EndGame", gameObject);
		Deactivate();
	}

	public override void OnPress(string button)
	{
		Deactivate();
		VoSingleton<Threes>.I.ending.End();
	}
}
