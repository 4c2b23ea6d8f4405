/*
 * Plots recent game scores as dots on a log-scaled chart with dotted axes and labelled ticks.
 * Awake lays out the axis dots once. Populate runs as a coroutine: it recolours the axes, picks a
 * score range from the best and current scores, labels the axis and hides old dots. It then places
 * one dot per game over several frames, with the current game last and highlighted. SetDot creates
 * dots on demand, while GetPercent and GetAxisNumber map scores to heights and heights back to
 * scores on the same log scale.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ArabicSupport;

public class ScoreGraph : MonoBehaviour {
	/* Control Variables */
	public LetterSpacer[] axisLabels;
	public Transform dot;
	public int width;
	public int height;
	public Transform axisContainer;
	public Transform dotContainer;

	/* HARDCODE */
	private Transform[] dots = new Transform[kMaxDisplayedGames];
	private TwoDeeSprite[] dotSprites = new TwoDeeSprite[kMaxDisplayedGames];
	private TwoDeeSprite[] axisDots;

	private int dotPadding = 20;
	private int dotSpacing = 20;
	public const int kMaxDisplayedGames = 1000;
	/* END HARDCODE */

	/* PRIVATE VARIABLES */
	private int populateId;
	/* END PRIVATE VARIABLES */

	/* LOGIC */
	void Awake() {
		// There is one dot every 20 units from 0 to each edge, inclusive: width 400 and height 200
		// give 21 plus 11 dots, which equals 400/20 + 200/20 + 2.
		axisDots = new TwoDeeSprite[width / dotSpacing + height / dotSpacing + 2];
		int spriteCount = 0;

		for(int i = 0; i <= width; i += dotSpacing) {
			Transform thisDot = (Transform)Instantiate(dot);

			thisDot.parent = axisContainer;
			thisDot.localPosition = Vector3.right * i;

			axisDots[spriteCount] = thisDot.GetComponent<TwoDeeSprite>();
			spriteCount++;
		}

		for(int i = 0; i <= height; i += dotSpacing) {
			Transform thisDot = (Transform)Instantiate(dot);

			thisDot.parent = axisContainer;
			thisDot.localPosition = Vector3.up * i;

			axisDots[spriteCount] = thisDot.GetComponent<TwoDeeSprite>();
			spriteCount++;
		}

		// The template dot becomes dot 0; SetDot clones the rest as they are needed.
		dots[0] = dot;
		dotSprites[0] = dot.GetComponent<TwoDeeSprite>();
	}

	public IEnumerator Populate() {
		populateId++;
		int thisId = populateId;

		bool isRed = PaletteSwapper.GetCurrentPalette() == PaletteType.Red;

		for(int i = 0; i < axisDots.Length; i++) {
			axisDots[i].color = PaletteColors.GetColor(isRed ? ThreesColor.TILE_1 : ThreesColor.TILE_2);
			axisDots[i].Commit();
		}

		Threes.I.RecountScore();
		int curScore = Threes.score;

		// After a scored game its board is still shown and already recorded as the last game.
		int numGames = Stats.GetNumGames() + (Threes.state == GameState.MENU && curScore > 0 ? 0 : 1);
		// Only the last 1000 games are drawn: with 1200 games, games 200 to 1199 fill the slots.
		int minGame = Mathf.Max(0, numGames - kMaxDisplayedGames);

		int maxScore = Mathf.Max(Stats.GetMaxScore(), curScore);
		maxScore = Mathf.Max(maxScore, 1000);
		// For a best of 50000 and a current score of 3000, the candidates are about 1082, 48000
		// and 2700, so the floor is 1082; the floor is never below 10.
		int minScore = (int)Mathf.Min(Mathf.Log(maxScore) * 100, maxScore - 2000, curScore * 0.9f);
		minScore = Mathf.Max(minScore, 10);
		if(BuildManager.variant == BuildVariant.Tumblr) minScore = 20;

		int numLabels = axisLabels.Length;
		for(int i = 0; i < numLabels; i++) {
			axisLabels[i].text = GetAxisNumber((float)i / (numLabels - 1), minScore, maxScore);
			axisLabels[i].forceUpdate = true;
		}

		for(int i = 0; i < kMaxDisplayedGames; i++) {
			if(dotSprites[i] == null) continue;

			dotSprites[i].color.a = 0;
			dotSprites[i].Commit();
		}

		for(int i = 0; i < minGame; i++) {
			if(i % StatsMenu.gamesPerFrame == 0) yield return null;
			if(thisId != populateId) yield break;
		}

		int numDots = Mathf.Min(numGames, kMaxDisplayedGames);
		// The last slot is left for the current score, which is drawn highlighted below.
		for(int i = 0; i < numDots - 1; i++) {
			int gameIndex = i + minGame;
			SetDot(Stats.GetScore(gameIndex), i, numDots, minScore, maxScore);

			if(i % StatsMenu.gamesPerFrame == 0) {
				yield return null;
				if(thisId != populateId) yield break;
			}
		}
		SetDot (curScore, numDots - 1, numDots, minScore, maxScore, true);
	}

	public void SetDot(int score, int index, int numDots, int minScore, int maxScore, bool current = false) {
		int actualDotPadding = (int)Mathf.Lerp(dotPadding, dotPadding * 8, 1 - Mathf.Clamp01(VoHelp.Delerp(1, 5, numDots)));

		if(dots[index] == null) {
			dots[index] = (Transform)Instantiate(dot);
			dots[index].parent = dotContainer;
			dotSprites[index] = dots[index].GetComponent<TwoDeeSprite>();
		}

		if(score > 0) {
			// A lone dot sits in the middle of the chart.
			float xP = numDots == 1 ? 0.5f : (float)index / (numDots - 1);
			float x = actualDotPadding + (width - actualDotPadding * 2) * xP;
			float y = height * GetPercent(score, minScore, maxScore);

			dots[index].localPosition = new Vector3(x, y, 0);
		}

		bool isRed = PaletteSwapper.GetCurrentPalette() == PaletteType.Red;
		dotSprites[index].color = PaletteColors.GetColor(current ? ThreesColor.TILE_8 : isRed ? ThreesColor.BLACK : ThreesColor.BLACK);
		// Scores at or below the floor stay hidden, and a score of 0 also keeps the dot's old
		// position.
		dotSprites[index].color.a = score > minScore ? 1 : 0;
		dotSprites[index].Commit();
	}

	public string GetAxisNumber(float axisPercent, int minScore, int maxScore) {
		float minPercent = Mathf.Log(minScore) / Mathf.Log(maxScore);
		// This works out to exp(ln min + a·(ln max − ln min)): with min 10 and max 1000, an a of
		// 0.5 gives 100.
		float realPercent = (axisPercent * (1 - minPercent) + minPercent) * Mathf.Log(maxScore);
		float score = Mathf.Exp(realPercent);

		if(score < 999) {
			return (Mathf.Round(score / 10) * 10) + "";
		} else if(score < 9999) {
			// 2345 shows as 2.3k and 3000 as 3.0k; 45600 shows as 46k, and 1234567 as 1.23M.
			return ForceDecimal(Mathf.Round(score / 100.0f) / 10.0f) + "k";
		} else if(score < 999999) {
			return Mathf.Round(score / 1000.0f) + "k";
		} else {
			return ForceDecimal(Mathf.Round(score / 10000.0f) / 100.0f) + "M";
		}
	}

	public string ForceDecimal(float num) {
		return num + (Mathf.Floor(num) == num ? ".0" : "");
	}

	private float GetPercent(float value, float min, float max) {
		float minPercentMax = GetPercentMax(min, max);
		// Equals (ln v − ln min) / (ln max − ln min), so min maps to 0, max maps to 1, and 100
		// between 10 and 1000 maps to 0.5.
		return (GetPercentMax(value, max) - minPercentMax) / (1 - minPercentMax);
	}

	private float GetPercentMax(float value, float max) {
		return Mathf.Log(value) / Mathf.Log(max);
	}
	/* END LOGIC */
}
