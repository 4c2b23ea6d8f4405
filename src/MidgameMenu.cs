using UnityEngine;
using System.Collections;

/// <summary>
/// The in-game bar. "Pause" saves the game and returns to the main menu; "Challenges" saves it and
/// opens the challenge list, whose Back loads it again. The bar slides up out of view to hide.
/// </summary>
public class MidgameMenu : Menu
{
	private const float kMoveTime = 0.3f;
	private static readonly Vector3 kHiddenOffset = new Vector3(0f, 200f, 0f);

	public Transform bar;

	private Vector3 shownPosition;
	private bool awoken;
	private int moveId;

	public void ShowBar()
	{
		MoveBar(true, false);
	}

	public void QuickShow()
	{
		MoveBar(true, true);
	}

	public void HideBar()
	{
		MoveBar(false, false);
	}

	public void Flee()
	{
		MoveBar(false, false);
	}

	public void QuickFlee()
	{
		MoveBar(false, true);
	}

	public override void OnPress(string button)
	{
		// A lost or counted game has nothing to save or challenge.
		if (Threes.state != GameState.PLAYING)
		{
			return;
		}

		Threes threes = VoSingleton<Threes>.I;
		switch (button)
		{
		case "Pause":
			threes.ExitGame(true);
			threes.ui.mainMenu.Activate(this);
			break;
		case "Challenges":
			threes.RecountScore();
			// The list reads the board, so it opens before the board is cleared.
			ChallengeMenu.Load().Activate(this);
			threes.ExitGame(true);
			break;
		}
	}

	private void MoveBar(bool show, bool instant)
	{
		if (!awoken)
		{
			awoken = true;
			shownPosition = bar.localPosition;
		}

		// A newer move stops the one running.
		moveId++;
		Vector3 target = show ? shownPosition : shownPosition + kHiddenOffset;
		if (instant || !gameObject.activeInHierarchy)
		{
			bar.localPosition = target;
			return;
		}
		StartCoroutine(MoveBarCo(target, moveId));
	}

	private IEnumerator MoveBarCo(Vector3 target, int id)
	{
		Vector3 start = bar.localPosition;
		float t = 0f;
		while (t < kMoveTime)
		{
			yield return null;
			if (id != moveId)
			{
				yield break;
			}
			t += Time.deltaTime;
			bar.localPosition = Vector3.Lerp(start, target, VoHelp.Smooth(t / kMoveTime));
		}
	}
}
