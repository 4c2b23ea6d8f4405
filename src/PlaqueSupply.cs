using UnityEngine;

/// <summary>
/// The leaderboard rows of the game-over page: place, name, score and the card of the best rank,
/// best first. Rows are cloned from lineTemplate the first time they are shown.
/// </summary>
public class PlaqueSupply : MonoBehaviour
{
	public ScoreLine lineTemplate;
	public Vector3 firstLine;
	public float spacing = 80f;
	public Color lineColor = Color.white;
	public Color currentColor = Color.white;

	private ScoreLine[] lines;

	/// <summary>
	/// markCurrent colours the row of the score just saved (Threes.curScoreIndex).
	/// </summary>
	public void ShowPlaques(Transform parent, bool markCurrent)
	{
		if (lines == null)
		{
			lines = new ScoreLine[Scoreboard.kMaxDisplayScores];
			for (int i = 0; i < lines.Length; i++)
			{
				lines[i] = (ScoreLine)Instantiate(lineTemplate);
				lines[i].Init();
				lines[i].trans.parent = parent;
				lines[i].trans.localPosition = firstLine + Vector3.down * spacing * i;
				lines[i].name = "Score " + (i + 1);
			}
		}

		Score[] scores = Threes.GetLeaderboard().GetScores();
		for (int i = 0; i < lines.Length; i++)
		{
			ScoreLine line = lines[i];
			if (i >= scores.Length)
			{
				line.Hide();
				continue;
			}

			Score score = scores[i];
			line.Show();
			line.number.text = (i + 1) + string.Empty;
			line.player.text = score.name;
			line.score.text = VoHelp.AddCommas(score.score);

			Color color = markCurrent && i == Threes.curScoreIndex ? currentColor : lineColor;
			line.number.color = color;
			line.player.color = color;
			line.score.color = color;

			if (score.rank > 0)
			{
				((AnimTile)line.tile).SetValue(Threes.GetValue(score.rank));
			}
		}
	}

	public void HidePlaques()
	{
		for (int i = 0; i < lines.Length; i++)
		{
			lines[i].Hide();
		}
	}
}
