using UnityEngine;

namespace Host {
	/// <summary>
	/// Scene x3Sounds: the music player and the card voices. Every sound is a silent placeholder; the voices are the silent
	/// clips under src/Resources/Voices.
	/// </summary>
	public static class SoundsScene {
		public const string kName = "x3Sounds";

		public static void Build() {
			VoMusic music = Host.Build.Make<VoMusic>("VoMusic", null);
			music.gameObject.AddComponent<AudioSource>().playOnAwake = false;
			music.music = Host.Build.Silent("music", 60f);
			Host.Build.Make<VoiceCore>("VoiceCore", null);
		}
	}
}
