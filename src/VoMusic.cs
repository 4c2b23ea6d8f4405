using UnityEngine;

/// <summary>
/// Background music: one looping clip on this object's AudioSource, playing from Begin on while
/// the music is on.
/// </summary>
public class VoMusic : VoSingleton<VoMusic> {
	public AudioClip music;
	public float volume = 1f;

	// How far the music is faded down: 0 full volume, 1 silent.
	public static float volumeQuiet = 0f;

	private static bool musicOn = true;

	private AudioSource source;
	private bool begun = false;

	public static bool GetState() {
		return musicOn;
	}

	public static void SetState(bool on) {
		musicOn = on;
	}

	public void Begin() {
		begun = true;
		source = GetComponent<AudioSource>();
		if(source == null) {
			source = gameObject.AddComponent<AudioSource>();
		}
		source.clip = music;
		source.loop = true;
		Refresh();
	}

	void Update() {
		Refresh();
	}

	private void Refresh() {
		if(!begun || source == null) {
			return;
		}
		source.volume = volume * (1f - Mathf.Clamp01(volumeQuiet));
		bool play = musicOn && source.clip != null;
		if(play && !source.isPlaying) {
			source.Play();
		} else if(!play && source.isPlaying) {
			source.Stop();
		}
	}
}
