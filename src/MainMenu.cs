using UnityEngine;

/// <summary>
/// The title screen. "Play" resumes the saved game when there is one, else starts a new one, and
/// brings in the in-game bar. Hidden until Prep.
/// </summary>
public class MainMenu : Menu
{
	public static MainMenu instance;

	void Awake()
	{
		instance = this;
		Deactivate();
	}

	/// <summary>
	/// Shows the menu for the end of the intro, unless the tutorial's practice board is coming.
	/// </summary>
	public void Prep()
	{
		if (!Tutorial.IsActive())
		{
			Activate(null);
		}
	}

	/// <summary>
	/// The intro's title letters become the menu's title, shown and hidden with it.
	/// </summary>
	public void OwnTitle(LetterSpacer[] letters)
	{
		for (int i = 0; i < letters.Length; i++)
		{
			letters[i].transform.parent = transform;
		}
	}

	public override void OnPress(string button)
	{
		switch (button)
		{
		case "Play":
			Threes threes = VoSingleton<Threes>.I;
			threes.ui.midMenu.Activate(this);
			threes.ui.midMenu.ShowBar();
			// A saved lost game takes the bar away again as it loads.
			if (Threes.InProgress())
			{
				threes.LoadGame();
			}
			else
			{
				threes.StartGame(true);
			}
			break;
		}
	}
}
