using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sound effects. Each Play gets a source of its own, taken from the sources that have finished.
/// </summary>
public static class VoAudio {
	private static GameObject holder;
	private static List<AudioSource> sources = new List<AudioSource>();

	// Stored inverted as "sfxDisabled" on this device, so sound is on until turned off.
	public static bool sfxEnabled {
		get {
			return !VoRemember.Bool("sfxDisabled");
		}
		set {
			bool wasLocal = VoRemember.onlyLocalSave;
			VoRemember.onlyLocalSave = true;
			VoRemember.Bool("sfxDisabled", !value);
			VoRemember.onlyLocalSave = wasLocal;
		}
	}

	/// <summary>
	/// Returns the source playing the clip, or null for a sound effect while effects are off.
	/// </summary>
	public static AudioSource Play(AudioClip clip, float volume, bool sfx) {
		if(sfx && !sfxEnabled) {
			return null;
		}

		if(holder == null) {
			holder = new GameObject("VoAudio");
			sources.Clear();
		}

		AudioSource source = null;
		foreach(AudioSource s in sources) {
			if(!s.isPlaying) {
				source = s;
				break;
			}
		}
		if(source == null) {
			source = holder.AddComponent<AudioSource>();
			sources.Add(source);
		}

		source.clip = clip;
		source.volume = volume;
		source.loop = false;
		source.time = 0f;
		source.Play();
		return source;
	}
}
