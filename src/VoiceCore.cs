/*
 * Builds one VoiceProfile for each tile rank from 1 to Threes.kMaxSupportedTiles, filling each
 * emote's clip list from numbered clips under Resources; index 0 is left null.
 */
using System.Collections.Generic;
using UnityEngine;

public class VoiceCore : VoSingleton<VoiceCore>
{
	public static VoiceProfile[] profiles;

	public override void Awake()
	{
		base.Awake();
		profiles = new VoiceProfile[Threes.kMaxSupportedTiles + 1];
		for (int i = 1; i <= Threes.kMaxSupportedTiles; i++)
		{
			profiles[i] = new VoiceProfile();
			profiles[i].name = VoHelp.PrependZeroes(Threes.GetValue(i), 4);
			profiles[i].greetings = GetVariations(i, profiles[i].name, "greeting");
			profiles[i].idle = GetVariations(i, profiles[i].name, "idle");
			profiles[i].interest = GetVariations(i, profiles[i].name, "interest");
			profiles[i].nope = GetVariations(i, profiles[i].name, "no");
		}
	}

	private VoiceOptions GetVariations(int rank, string rankName, string typeName)
	{
		List<AudioClip> found = new List<AudioClip>();
		int clipNumber = 1;
		while (true)
		{
			// Loads name_type_1, name_type_2 and so on, stopping at the first missing number; a
			// gap hides all later clips, and finding none gives an empty array.
			string path = "Voices/" + rankName + "_" + typeName + "_" + clipNumber;
			AudioClip audioClip = Resources.Load(path) as AudioClip;
			if (audioClip == null)
			{
				break;
			}
			found.Add(audioClip);
			clipNumber++;
		}
		return new VoiceOptions
		{
			rank = rank,
			clips = found.ToArray()
		};
	}
}
