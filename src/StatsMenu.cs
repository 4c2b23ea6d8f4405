using UnityEngine;

/// <summary>
/// The stats page: the bars of the ranks reached and the graph of the scores, filled over a few
/// frames each time the page is shown.
/// </summary>
public class StatsMenu : Menu
{
	/// <summary>
	/// Recorded games the graphs take in before waiting a frame.
	/// </summary>
	public static int gamesPerFrame = 50;

	/// <summary>
	/// Height of the page's content, set by RankGraph.Populate.
	/// </summary>
	public static float totalHeight;

	public RankGraph rankGraph;
	public ScoreGraph scoreGraph;

	public override void Activate(Menu deactivate = null)
	{
		base.Activate(deactivate);

		StartCoroutine(rankGraph.Populate());
		StartCoroutine(scoreGraph.Populate());
	}
}
