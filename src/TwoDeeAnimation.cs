/*
 * Steps a TwoDeeSprite through a run of consecutive texture indices, either on a real-time timer
 * or, while an AudioSource is attached, by picking the frame from the loudness of its output. Play
 * looks up the start index and resets the position. Update advances it or samples the audio. GotoP
 * jumps to a fraction of the run and GetP reads the position back as a fraction.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(TwoDeeSprite))]
public class TwoDeeAnimation: MonoBehaviour {
	public string animationName;
	public bool playOnAwake = true;
	public float framesPerSecond = 30;
	public int numFrames;
	public bool loop;
	TwoDeeSprite sprite;
	bool m_isPlaying;
	int startFrame;
	int onFrame;
	float lastFrame;
	string lastAnimation = string.Empty;
	float timeScale;
	[NonSerialized]
	public bool playingSound;
	float[] attachedSamples;
	int numSamples = 1024;
	AudioSource attachedAudio;
	
	void Awake() {
		sprite = GetComponent<TwoDeeSprite>();
		if (playOnAwake == true) {
			Play();
		}
	}
	
	void Update() {
		if (isPlaying == false) {
			return;
		}
		if (attachedAudio == null) {
			// The frame interval is 1 / (fps × game time scale × |timeScale|). At 30 fps with both
			// scales at 1 it is about 0.033 s, and with timeScale -2 it is 1/60 s and frames step
			// backwards. A zero scale makes the interval infinite, so frames stop advancing.
			if (Time.realtimeSinceStartup - lastFrame > 1.0f / (framesPerSecond * Time.timeScale * Mathf.Abs(timeScale))) {
				onFrame += (int)Mathf.Sign(timeScale);
				if (loop == true) {
					onFrame = onFrame.Wrap(0, numFrames);
				}
				// Without loop, stepping past either end clamps onFrame to the first or last frame
				// and stops.
				if (onFrame >= 0 && onFrame < numFrames) {
					sprite.SetTexture(startFrame + onFrame);
					lastFrame = Time.realtimeSinceStartup;
				}
				else {
					onFrame = Mathf.Clamp(onFrame, 0, numFrames - 1);
					Stop();
				}
			}
		}
		else {
			if (!attachedAudio.isPlaying) {
				playingSound = false;
				m_isPlaying = false;
				attachedAudio = null;
				attachedSamples = null;
			}
			else {
				float elapsed = attachedAudio.time / attachedAudio.clip.length;
				if (elapsed >= 1.0f) {
					playingSound = false;
					m_isPlaying = false;
					attachedAudio = null;
					attachedSamples = null;
				}
				else {
					attachedAudio.GetOutputData(attachedSamples, 0);
					float sum = 0.0f;
					for (int i = 0; i < numSamples; i++) {
						sum += attachedSamples[i] * attachedSamples[i];
					}
					// RMS of 1024 output samples, in dB relative to an amplitude of 0.1 (an RMS of
					// 0.1 gives 0 dB), then placed between -15 and 12 dB and clamped to 0..1.
					float rmsAmp = Mathf.Sqrt(sum/(float)numSamples);
					float dBAmp = 20.0f * Mathf.Log10(rmsAmp/0.1f);
					float p = Mathf.Clamp01(VoHelp.Delerp(-15.0f, 12.0f, dBAmp));
					GotoP(p);
					// GotoP clears m_isPlaying, so it is set again to keep sampling on later
					// frames.
					m_isPlaying = true;
				}
			}
		}
	}
	
	public void Play(float useTimeScale = 1.0f) {
		// Stop leaves lastAnimation set, so replaying the same animation at the same scale does
		// nothing until Clear resets it.
		if (animationName == lastAnimation && timeScale == useTimeScale) {
			return;
		}
		// With numFrames 0 the animation is one texture found by its plain name; otherwise the
		// first frame is the name plus "0001".
		if (numFrames == 0) {
			startFrame = sprite.GetTextureIndex(animationName);
		}
		else if (animationName != lastAnimation) {
			startFrame = sprite.GetTextureIndex(animationName + "0001");
		}
		lastAnimation = animationName;
		timeScale = useTimeScale;
		// A negative scale starts on the last frame.
		onFrame = timeScale >= 0 ? 0 : Mathf.Max(numFrames - 1, 0);
		lastFrame = Time.realtimeSinceStartup;
		sprite.SetTexture(startFrame + onFrame);
		m_isPlaying = true;
	}

	public void AttachAudio(AudioSource source) {
		playingSound = true;
		attachedAudio = source;
		attachedSamples = new float[numSamples];
		Play();
		// Play does nothing for the animation it played last, so a new sound starts the run here.
		m_isPlaying = true;
	}
	
	public void GotoP(float p) {
		if (numFrames == 0) {
			startFrame = sprite.GetTextureIndex(animationName);
		}
		else if (animationName != lastAnimation) {
			startFrame = sprite.GetTextureIndex(animationName + "0001");
		}
		// As in Play, onFrame holds the offset from startFrame, which GetP reads.
		onFrame = Mathf.Min((int)(numFrames * p), Mathf.Max(numFrames - 1, 0));
		sprite.SetTexture(startFrame + onFrame);
		m_isPlaying = false;
	}

	public float GetP() {
		// Runs of zero or one frame report 1.
		if (numFrames <= 1) {
			return 1.0f;
		}
		return (float)onFrame / (float)(numFrames - 1);
	}
	
	public void Stop() {
		m_isPlaying = false;
	}

	public void Clear() {
		Stop();
		lastAnimation = string.Empty;
	}
	
	public bool isPlaying {
		get { return m_isPlaying; }
		set {
			if (value) {
				Play();
			}
			else {
				Stop();
			}
		}
	}
	
	public TwoDeeSprite GetSprite() {
		return sprite;
	}
}
