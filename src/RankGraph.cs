/*
 * Builds a histogram of how many games ended at each of 13 ranks, with one RankBar per rank. Awake
 * makes the bars once. Populate runs as a coroutine: it hides ranks never reached and stacks the
 * rest downward. It then tallies the recorded games from Stats, spreads the work over frames and
 * refreshes the bars as it goes. The current game's rank is added last and its bar is highlighted.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RankGraph : MonoBehaviour {
	/* Control variables */
	public RankBar bar;

	/* HARDCODE */
	private RankBar[] bars = new RankBar[13];
	private float barX;
	private int barSpacing = 75;
	private Vector3 endPosition;
	/* END HARDCODE */

	/* PRIVATE VARIABLES */
	private int populateId;
	/* END PRIVATE VARIABLES */

	/* LOGIC */
	void Awake() {
		bars[0] = bar;
		// The scene bar serves as rank 1 and as the template for the 12 clones, which take ranks 2
		// to 13.
		bars[0].SetRank(1);
		barX = bar.transform.localPosition.x;

		for(int i = 1; i < 13; i++) {
			bars[i] = (RankBar)Instantiate(bar);
			bars[i].transform.parent = transform;

			bars[i].SetRank(i + 1);
		}
	}

	public IEnumerator Populate() {
		// A newer Populate call bumps the id, so an older run that is still looping stops at its
		// next yield.
		populateId++;
		int thisId = populateId;

		int curRank = Threes.I.GetHighestRank();

		int barCount = 0;
		for(int i = 1; i <= 13; i++) {
			if(!Stats.FoundRank(i) && i != curRank) {
				bars[i - 1].Hide();
				continue;
			}

			bars[i - 1].transform.localPosition = new Vector3(barX, -barSpacing * barCount, 0);
			bars[i - 1].Reset();
			barCount++;
			endPosition = bars[i - 1].transform.position;
		}

		StatsMenu.totalHeight = Mathf.Abs(transform.localPosition.y) + barCount * barSpacing;

		int[] rankCount = new int[13];
		// Starting at 1 keeps SetCount from dividing by zero; counts of 4 and 2 give bars at 1 and
		// 0.5.
		int maxCount = 1;

		// After a scored game its board is still shown and already recorded: it is counted once, as
		// the current game below.
		int numGames = Stats.GetNumGames() - (Threes.state == GameState.MENU && curRank > 0 ? 1 : 0);
		for(int i = 0; i < numGames; i++) {
			int rankIndex = Stats.GetRank(i) - 1;
			if(rankIndex < 0) continue;
			rankCount[rankIndex]++;
			maxCount = Mathf.Max(maxCount, rankCount[rankIndex]);

			if(i % StatsMenu.gamesPerFrame == 0) {
				UpdateAllBars(rankCount, maxCount);

				yield return null;
				if(thisId != populateId) yield break;
			}
		}

		if(curRank > 0) {
			rankCount[curRank - 1]++;
			maxCount = Mathf.Max(maxCount, rankCount[curRank - 1]);
			bars[curRank - 1].SetHighlight(true);
		}

		UpdateAllBars(rankCount, maxCount);
	}

	private void UpdateAllBars(int[] rankCount, int maxCount) {
		for(int i = 0; i < 13; i++) {
			// Ranks with no games keep the empty bar that Reset gave them.
			if(rankCount[i] == 0) continue;

			bars[i].SetCount(rankCount[i], maxCount);
		}
	}

	public Vector3 GetEndPosition() {
		return endPosition;
	}

	/* END LOGIC */
}
