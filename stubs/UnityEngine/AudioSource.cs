// Stand-in for the Unity engine (UnityEngine.AudioSource): keeps a play position, makes no sound.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public class AudioSource : Behaviour {
		static readonly List<AudioSource> playingSources = new List<AudioSource>();

		public AudioClip clip;
		public bool loop;
		public bool playOnAwake = true;
		[SerializeField] float m_volume = 1f;
		float position;

		public float volume {
			get { return m_volume; }
			set { m_volume = Mathf.Clamp01(value); }
		}

		public float time {
			get { return position; }
			set { position = clip == null ? 0f : Mathf.Clamp(value, 0f, clip.length); }
		}

		public int timeSamples {
			get { return clip == null ? 0 : (int)(position * clip.frequency); }
		}

		public bool isPlaying { get { return playingSources.Contains(this); } }

		// Starts from the current time; a source already playing starts over.
		public void Play() {
			if (clip == null || !enabled || !gameObject.activeInHierarchy) {
				return;
			}
			if (isPlaying) {
				position = 0f;
			}
			else {
				playingSources.Add(this);
			}
		}

		public void Stop() {
			playingSources.Remove(this);
			position = 0f;
		}

		public void PlayOneShot(AudioClip clip, float volumeScale) {
		}

		// The clip's samples from the current time on, times the volume; silence when not playing.
		public void GetOutputData(float[] samples, int channel) {
			int start = timeSamples;
			bool playing = isPlaying;
			for (int i = 0; i < samples.Length; i++) {
				float value = 0f;
				if (playing && clip != null && clip.samples > 0) {
					int frame = start + i;
					if (loop) {
						frame %= clip.samples;
					}
					value = clip.Sample(frame, Math.Min(channel, clip.channels - 1)) * m_volume;
				}
				samples[i] = value;
			}
		}

		// Moves every playing source on by dt; one that is gone, disabled or inactive stops, one at its clip's end stops or wraps.
		internal static void AdvanceAll(float dt) {
			foreach (AudioSource source in playingSources.ToArray()) {
				if (source == null || source.clip == null || !source.enabled || !source.gameObject.activeInHierarchy) {
					source.Stop();
					continue;
				}
				float length = source.clip.length;
				source.position += dt;
				if (source.position >= length) {
					if (source.loop && length > 0f) {
						source.position %= length;
					}
					else {
						source.Stop();
					}
				}
			}
		}
	}
}
