/*
 * Turns its object 30 degrees every spinInterval of real time, so it keeps spinning even when the
 * game's time scale is changed or paused. Die fades the sprite out over 0.3 seconds of unscaled
 * time and then destroys the object.
 */
using UnityEngine;
using System.Collections;

public class Spinner : MonoBehaviour {
	public TwoDeeSprite sprite;
	public float spinInterval = 0.1f;
	
	private float lastSpin;
	private float angle;

	private bool dying = false;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if(Time.realtimeSinceStartup > lastSpin + spinInterval) {
			angle = VoHelp.Wrap (angle - 30, 0, 360);
			lastSpin = Time.realtimeSinceStartup;
			transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
		}
	}

	public void Die() {
		StartCoroutine(DieCo());
	}

	private IEnumerator DieCo() {
		// Repeated calls while the sprite is fading are ignored.
		if(dying) yield break;

		dying = true;

		float fadeTime = 0.3f;
		float t = 0;
		while(t < fadeTime) {
			t += Time.unscaledDeltaTime;

			float p = Mathf.Clamp01(t / fadeTime);

			sprite.color.a = 1 - p;
			sprite.Commit();
			yield return null;
		}

		Object.Destroy(gameObject);
	}
}
