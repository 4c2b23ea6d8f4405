/*
 * Plays a random clip from one rank's emote list. Static fields shared by all instances stop the
 * last clip from repeating for the same voice and emote.
 */
using System;
using UnityEngine;

[Serializable]
public class VoiceOptions
{
	public static string thisVoice;

	public static EmoteType thisEmote;

	public static int thisVariation;

	public static string lastVoice;

	public static EmoteType lastEmote;

	public static int lastVariation;

	public int rank;

	public AudioClip[] clips;

	public AudioSource Play(bool isRepetition)
	{
		int count = clips.Length;
		if (count == 0)
		{
			return null;
		}
		thisVariation = UnityEngine.Random.Range(0, count);
		if (isRepetition)
		{
			// A repeat with only one clip plays nothing rather than the same clip, and the last*
			// fields keep their values.
			if (count == 1)
			{
				return null;
			}
			// Rerolls until different; terminates because count is at least 2 here.
			while (thisVariation == lastVariation)
			{
				thisVariation = UnityEngine.Random.Range(0, count);
			}
		}
		lastVoice = thisVoice;
		lastEmote = thisEmote;
		lastVariation = thisVariation;
		return VoAudio.Play(clips[thisVariation], VoSingleton<EmotionCore>.I.voiceVolume, true);
	}
}
