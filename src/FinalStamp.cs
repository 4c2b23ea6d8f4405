using UnityEngine;
using System.Collections;

/// <summary>
/// The points of one card, stamped over it while the final score is counted. Hidden until Go.
/// </summary>
public class FinalStamp : MonoBehaviour {
	private const float kPopTime = 0.15f;
	private const float kFadeTime = 0.3f;
	
	public LetterSpacer label;
	
	private bool shown;
	
	void Start() {
		if (!shown) {
			gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Shows the score of a card of this rank at position, popping down from a larger size.
	/// </summary>
	public void Go(Vector3 position, int rank, Color color) {
		shown = true;
		gameObject.SetActive(true);
		transform.position = position;
		// Laid out at once, as the label may not have had its first frame yet.
		label.text = VoHelp.AddCommas(Threes.GetScore(Threes.GetValue(rank)));
		label.ManualUpdate();
		label.SetColor(color);
		label.SetAlpha(1f);
		StartCoroutine(Pop());
	}
	
	public void Fade() {
		if (!gameObject.activeSelf) {
			return;
		}
		StartCoroutine(FadeCo());
	}
	
	private IEnumerator Pop() {
		float t = 0f;
		while (t < kPopTime) {
			t += Time.deltaTime;
			float p = VoHelp.Smooth(Mathf.Clamp01(t / kPopTime));
			transform.localScale = Vector3.one * Mathf.Lerp(1.5f, 1f, p);
			yield return null;
		}
	}
	
	private IEnumerator FadeCo() {
		float t = 0f;
		while (t < kFadeTime) {
			t += Time.deltaTime;
			label.SetAlpha(1f - Mathf.Clamp01(t / kFadeTime));
			yield return null;
		}
		gameObject.SetActive(false);
	}
}
