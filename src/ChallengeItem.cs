/*
 * Fills one challenge row: a title, the player's current progress, and up to eight challenger
 * entries. The player's own record comes first, followed by friends found in the challenge data.
 * The entries are sorted by value, highest first, and stacked downward. Setup calls Initialize
 * itself and leaves the row's height for the parent menu's layout.
 */
using UnityEngine;
using System;

public class ChallengeItem : MonoBehaviour
{
	/// <summary>
	/// Size of the pooled challenger array, counting the player's own entry.
	/// </summary>
	public const int kMaxChallengers = 8;
	
	public LocalizedText titleLocalizedText;
	public LetterSpacer progressText;
	public LocalizedText challengerTitleLocalizedText;
	public ChallengerItem challengerTemplate;

	//internal
	[NonSerialized]	public Transform trans;
	[NonSerialized]	public GameObject go;
	[NonSerialized] public float height;
	private ChallengerItem[] challengers;
	private string leaderboardId;
	private int progress;
	private bool awoken = false;
	
	//config
	public float challengeSize = 150;
	public float challengeSpacing = 30;

	public void Initialize()
	{
		if (awoken) return;		awoken = true;
		trans = transform;		go = gameObject;

		challengerTitleLocalizedText.SetTranslation("Challenges_PersonalBest");

		challengers = new ChallengerItem[kMaxChallengers];
		// The template itself becomes entry 0, so only seven copies are instantiated.
		challengers[0] = challengerTemplate;
		challengers[0].name = "Challenger 0";
		challengers[0].Initialize();
		
		for (int i=1; i<kMaxChallengers; ++i) {
			challengers[i] = Instantiate(challengerTemplate) as ChallengerItem;
			challengers[i].Initialize();
			// Parented under this row so the entries move with it.
			challengers[i].trans.parent = trans;
			challengers[i].name = "Challenger " + i;
		}
	}

	public void Setup(string title, string leaderboard, int currentProgress, int bestProgress)
	{
		Initialize();

		name = title;
		titleLocalizedText.SetTranslation(title);
		leaderboardId = leaderboard;
		progress = currentProgress;
		progressText.text = VoHelp.AddCommas(progress);
		progressText.forceUpdate = true;
		
		string myName = VoSingleton<Localizer>.I.GetTranslation("Challenges_PersonalRecord");
		string profileImage = GameCenterData.loggedIn ? GameCenterData.playerData.profileImage : string.Empty;
		// The checkmark shows when the current run beats the stored record.
		challengers[0].Populate(myName, bestProgress, currentProgress > bestProgress, profileImage);
		challengers[0].go.SetActive(true);
			
		int count = 1;
		if (GameCenterData.loggedIn && GameCenterData.challengeData.ContainsKey(leaderboardId))
		{
			foreach(var entry in GameCenterData.challengeData[leaderboardId])
			{
				// Entries for players missing from friend data are skipped and take no slot.
				if (!GameCenterData.friendData.ContainsKey(entry.playerId)) continue;

				var playerData = GameCenterData.friendData[entry.playerId];
				challengers[count].Populate(playerData.name, entry.progress, currentProgress > entry.progress, playerData.profileImage);
				challengers[count].go.SetActive(true);
				count += 1;
				
				// Stops once eight entries, the player's own included, are filled.
				if (count >= kMaxChallengers) break;
			}
		}
		
		for (int i=count; i<kMaxChallengers; ++i) {
			challengers[i].go.SetActive(false);
		}
		
		// Descending insertion sort over the active entries only. Entries with equal values keep
		// their order because only strictly smaller values shift. For example, values 500, 800,
		// 300 become 800, 500, 300.
		for(int i=1; i<count; ++i) {
			ChallengerItem key = challengers[i];
			int j = i-1;
			for(bool done=false; !done;) {
				if(challengers[j].value < key.value) {
					challengers[j+1] = challengers[j];
					j = j-1;
					done = j<0;
				} else {
					done = true;
				}
			}
			
			challengers[j+1] = key;
		}
		
		// Positioned after sorting, so order on screen matches rank, each entry challengeSpacing
		// lower. With the defaults 150 and 30 and three entries, the height below comes out as
		// 240.
		for (int i=0; i<count; ++i) {
			challengers[i].trans.localPosition = -Vector3.up * challengeSpacing * i;
		}
		
		//fix list height
		height = challengeSize + challengeSpacing * count;
	}

}
