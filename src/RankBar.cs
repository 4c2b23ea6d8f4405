/*
 * Draws one bar of a rank histogram: a title with the tile value for its rank, or a triangle icon
 * past the supported tiles, a comma-formatted count, and a bar whose width and end cap follow that
 * count's share of the largest. SetCount turns a count into that share and passes it to SetP, and
 * SetHighlight recolours everything for the current palette.
 */
using UnityEngine;
using ArabicSupport;

public class RankBar : MonoBehaviour {
	/* Control variables */
	private float goalP;
	public TwoDeeSprite[] sprites;
	public Transform slideCap;
	public Transform scaleBar;
	public LetterSpacer rankTitle;
	public LetterSpacer rankCount;
	public TwoDeeSprite tri;

	/* HARDCODE */
	private float slideScaleRatio = 33f;
	private float minScale = 2.5f;
	private float maxScale = 12.5f;
	/* END HARDCODE */

	/* LOGIC */
	public void SetRank(int rank) {
		if(rank <= Threes.kMaxSupportedTiles) {
			rankTitle.text = "" + Threes.GetValue(rank);
			rankTitle.forceUpdate = true;
			tri.visible = false;
		} else {
			rankTitle.text = "";
			rankTitle.forceUpdate = true;

			tri.visible = true;
		}
	}

	public void Hide() {
		gameObject.SetActive(false);
	}

	public void Reset() {
		gameObject.SetActive(true);
		SetCount(0, 1);
		SetHighlight(false);
	}

	public void SetHighlight(bool highlighted) {
		bool isRed = PaletteSwapper.GetCurrentPalette() == PaletteType.Red;
		Color bgColor = PaletteColors.GetColor(highlighted ? ThreesColor.TILE_8 : ThreesColor.BLACK);
		// Text is white on the red palette; on other palettes it turns black only on the
		// highlighted background.
		Color color = isRed ? Color.white : (highlighted ? Color.black : Color.white);

		foreach(TwoDeeSprite t in sprites) {
			t.color = bgColor;
			t.Commit();
		}

		rankTitle.SetColor(color);
		rankCount.SetColor(color);
		tri.color = color;
		tri.Commit();
	}

	public void SetP(float p) {
		// A p of 0.5 gives a scale of 7.5 and puts the cap at 7.5 × 33 = 247.5; the zero count
		// that Reset sets gives 2.5 and 82.5.
		float customScale = Mathf.Lerp(minScale, maxScale, p);
		scaleBar.localScale = new Vector3(customScale, 1.4705f, 1);

		slideCap.localPosition = Vector3.right * customScale * slideScaleRatio;
	}

	public void SetCount(float amount, float max) {
		goalP = amount / max;

		rankCount.text = VoHelp.AddCommas((int)amount);
		rankCount.forceUpdate = true;

		SetP(goalP);
	}
	/* END LOGIC */
}
