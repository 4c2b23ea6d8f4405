using UnityEngine;

/// <summary>
/// Background music: one looping clip on this object's AudioSource, playing from Begin on while
/// the music is on.
/// </summary>
public class VoMusic : VoSingleton<VoMusic> {
	public AudioClip music;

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
		source.clip = music;
		source.loop = true;
		Refresh();
	}

	void Update() {
		Refresh();
	}

	private void Refresh() {
		if(!begun) {
			return;
		}
		source.volume = 1f - volumeQuiet;
		if(musicOn && !source.isPlaying) {
			source.Play();
		} else if(!musicOn && source.isPlaying) {
			source.Stop();
		}
	}
}
