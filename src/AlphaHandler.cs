/*
 * Pushes one alpha value to every listed sprite, committing each, and to every listed text.
 */
using UnityEngine;

public class AlphaHandler : MonoBehaviour {
	public TwoDeeSprite[] sprites;
	public LetterSpacer[] texts;
	public float alpha = 1.0f;

	public void SetAlpha (float a) {
		alpha = a;
		foreach (var s in sprites) {
			s.color.a = a;
			s.Commit();
		}
		foreach (var t in texts) {
			t.SetAlpha(a);
		}
	}
}
