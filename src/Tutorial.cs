using UnityEngine;

/// <summary>
/// The first run's practice game: a board with the skip menu instead of the in-game bar. Nothing
/// is saved while it runs. It ends when skipped or when the practice game is lost, and is then
/// stored as done.
/// </summary>
public class Tutorial : VoSingleton<Tutorial>
{
	/// <summary>
	/// While set, a move that changes nothing still counts as a move.
	/// </summary>
	public static bool allowNoSpawn = false;

	public SkipMenu skipMenu;

	private static Tutorial running;

	private bool boardSet;

	public static bool IsActive()
	{
		return running != null;
	}

	/// <summary>
	/// Marks the tutorial as running before the intro ends; with setBoard the practice board is laid
	/// out now, so the camera arrives on it.
	/// </summary>
	public void Prep(bool setBoard)
	{
		running = this;
		if (setBoard)
		{
			StartPractice();
		}
	}

	public void Begin(LetterSpacer[] title = null)
	{
		running = this;
		if (!boardSet)
		{
			StartPractice();
		}

		// The title waits, hidden, in the main menu.
		if (title != null)
		{
			MainMenu.instance.OwnTitle(title);
		}

		skipMenu.Activate(MainMenu.instance);
	}

	/// <summary>
	/// skipped is true when the skip menu ended it (it has already started a real game).
	/// </summary>
	public void End(bool skipped)
	{
		running = null;
		boardSet = false;
		allowNoSpawn = false;

		Threes.completedTutorial = true;
		VoRemember.Bool("CompletedTutorial", true);
		VoRemember.Flush();

		if (skipMenu.activated)
		{
			skipMenu.Deactivate();
		}
	}

	private void StartPractice()
	{
		boardSet = true;
		Threes threes = VoSingleton<Threes>.I;
		threes.StartGame(true);
		threes.ui.midMenu.Deactivate();
	}

	void Update()
	{
		// Losing the practice game ends the tutorial; that game is then counted like any other.
		if (running == this && boardSet && Threes.state == GameState.LOST)
		{
			End(false);
		}
	}
}
