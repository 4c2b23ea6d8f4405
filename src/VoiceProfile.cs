/*
 * Routes an emote to the matching clip list and tells that list whether the same voice and emote
 * played last.
 */
using System;
using UnityEngine;

[Serializable]
public class VoiceProfile
{
	public string name;

	public VoiceOptions greetings;

	public VoiceOptions idle;

	public VoiceOptions interest;

	public VoiceOptions nope;

	public AudioSource Play(EmoteType emote)
	{
		VoiceOptions voiceOptions = null;
		switch (emote)
		{
		case EmoteType.GREETINGS:
			voiceOptions = greetings;
			break;
		case EmoteType.IDLE:
			voiceOptions = idle;
			break;
		case EmoteType.INTEREST:
			voiceOptions = interest;
			break;
		case EmoteType.NOPE:
			voiceOptions = nope;
			break;
		}
		if (voiceOptions == null)
		{
			return null;
		}
		// Set before Play, which copies them into the last* fields only if a clip plays; emotes
		// outside the four cases return null.
		VoiceOptions.thisVoice = name;
		VoiceOptions.thisEmote = emote;
		bool isRepetition = name == VoiceOptions.lastVoice && emote == VoiceOptions.lastEmote;
		return voiceOptions.Play(isRepetition);
	}
}
