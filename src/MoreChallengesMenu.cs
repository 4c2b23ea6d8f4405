/*
 * Records page inside masterMenu. It shows the high score, the best card, and a count row for each
 * tile type with a stored record, with an achievements button placed after the rows. Rows are
 * rebuilt only when the number of games played changes, unless forced. Vertical scrolling works
 * only while the master menu is on this page and the drag is mostly vertical, and coordinates with
 * the master menu's horizontal sliding.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MoreChallengesMenu : Menu
{
	public MoreMasterMenu masterMenu;
	public Transform scroll;
	public SimpleChallenge challengeTemplate;
	public SimpleButton achievementsButton;
	
	//internal
	[System.NonSerialized]
	public bool slidingVert;
	private SimpleChallenge[] challenges;
	private float targetPosition;
	private int activeChallenges;
	private float totalHeight;
	private bool awoken = false;
	
	//config
	public float startHeight = 300;
	public float spacing = 200;
	
	/// <summary>
	/// Games played at the last build; -1 makes the first build run.
	/// </summary>
	private int lastRefresh = -1;
	
	public void Initialize()
	{
		if (awoken) return;		awoken = true;

		// Fifteen buttons: fourteen row buttons followed by the achievements button in the last
		// slot.
		buttons = new SimpleButton[15];
		challenges = new SimpleChallenge[14];
		
		challenges[0] = challengeTemplate;
		for (int i=1; i<14; ++i) {
			challenges[i] = Instantiate(challengeTemplate) as SimpleChallenge;
		}
		
		for (int i=0; i<14; ++i) {
			challenges[i].go = challenges[i].gameObject;
			challenges[i].trans = challenges[i].transform;
			challenges[i].trans.parent = scroll;
			buttons[i] = challenges[i].button;
			
			// Row buttons and challenge texts start hidden, leaving only titles and progress
			// visible.
			buttons[i].gameObject.SetActive(false);
			challenges[i].challengeText.gameObject.SetActive(false);
		}
		
		buttons[buttons.Length-1] = achievementsButton;
		
		RefreshAchievementsButton();
	}
	
	public override void Activate(Menu deactivate = null)
	{
		base.Activate(deactivate);
		
		BuildChallenges(false);
		
		scroll.localPosition = Vector3.zero;
		targetPosition = 0;
		
		RefreshAchievementsButton();
	}
	
	public void BuildChallenges(bool forced = false)
	{
		Initialize();
		// Skips rebuilding unless forced or unless a game has finished since the last build.
		if (!forced && Threes.numGames == lastRefresh) return;
		
		lastRefresh = Threes.numGames;
		
		//score
		string scoreTitle = VoSingleton<Localizer>.I.GetTranslation("Records_Score");
		SetupChallenge(0, challenges[0], scoreTitle, Threes.GetLeaderboard().GetHighScore(), "Score");
		
		//card
		string cardTitle = VoSingleton<Localizer>.I.GetTranslation("Records_Card");
		SetupChallenge(1, challenges[1], cardTitle, Threes.GetValue(Threes.GetLeaderboard().GetHighRank()), "Rank");
		
		activeChallenges = 2;
		
		//most cards
		for (int i=1; i<=Threes.kMaxSupportedTiles; ++i)
		{
			string leaderboardId = "MostRank" + i;
			int highest = VoRemember.CryptoInt("RecordMost" + i);
			
			// Only tile types with a stored record above zero get a row, unlike ChallengeMenu,
			// which also counts the current board.
			if (highest > 0)
			{
				string title = VoSingleton<Localizer>.I.GetTranslation("Records_MostNumbers");
				title = VoSingleton<Localizer>.I.Replace(title, Threes.GetValue(i).ToString());
				
				SetupChallenge(activeChallenges, challenges[activeChallenges], title, highest, leaderboardId);
				activeChallenges += 1;
			}
		}
		
		for (int i=activeChallenges; i<14; ++i) {
			challenges[i].go.SetActive(false);
		}
		
		// With four rows and the defaults: 300 + 200*4, plus 200 more below, gives a total of
		// 1300.
		totalHeight = startHeight + spacing * activeChallenges;
		
		// Places the achievements button's parent at -(activeChallenges-1)*spacing, which is -600
		// with four rows.
		achievementsButton.transform.parent.localPosition = Vector3.up * (activeChallenges-1) * -spacing;
		totalHeight += spacing;
	}
	
	private void SetupChallenge(int index, SimpleChallenge challenge, string title, int progress, string leaderboardId)
	{
		//activate and reposition
		challenge.go.SetActive(true);
		// Row i sits at -i*spacing.
		challenge.trans.localPosition = Vector3.up * index * -spacing;
		
		//description strings
		challenge.titleLocalizedText.SetTranslation(title);
		
		//set the score values
		challenge.progressText.text = VoHelp.AddCommas(progress);
		challenge.progressText.forceUpdate = true;
		
		//store progress and leaderboard name
		challenge.progress = progress;
		challenge.leaderboardId = leaderboardId;
		
		//set button info
		challenge.button.name = index + string.Empty;
	}
	
	/// <summary>
	/// Only "Achievements" is handled; presses on row indices do nothing here.
	/// </summary>
	public override void OnPress(string stringIndex)
	{
		if (stringIndex == "Achievements")
		{
			if(BuildManager.type == BuildType.Android_Amazon || BuildManager.type == BuildType.Android_Google)
			{
				VoSingleton<GooglePlayData>.I.ShowAchievements();
			}
			else if(BuildManager.type == BuildType.Android_Kindle)
			{
				// On Kindle, a first press logs in, and a later press opens achievements.
				if(VoSingleton<GameCircleData>.I.IsLoggedIn() == false)
				{
					VoSingleton<GameCircleData>.I.Login();
				}
				else
				{
					VoSingleton<GameCircleData>.I.ShowAchievements();
				}
			}
		}
	}
	
	public override void Update()
	{
		base.Update();

		// Off this page, the target eases back to the top.
		if (!masterMenu.onChallengeMenu)
		{
			targetPosition = Mathf.Lerp(targetPosition, 0, Time.deltaTime*10);
		}
		
		TouchArray slides = VoInput.GetSlides();
		if (slides.Count()>0)
		{
			Slide slide = slides.Get(0) as Slide;
			bool moved = slide.moved;
			Vector2 delta = VoInput.WorldPos(slide.curPos) - VoInput.WorldPos(slide.prevPos);
			
			Vector2 dir = slide.startPos - slide.curPos;
			// The ratio is measured from the drag's start. A zero x with nonzero y gives infinity
			// and counts as vertical, while 0/0 gives NaN and does not.
			float ratio = Mathf.Abs(dir.y) / Mathf.Abs(dir.x);
			
			slidingVert = !masterMenu.slidingHoriz && (slidingVert || ratio > 1.05f);
			
			if (moved && slidingVert && masterMenu.onChallengeMenu)
			{
				scroll.localPosition += Vector3.up * delta.y;
				targetPosition = Mathf.Lerp(targetPosition, scroll.localPosition.y, Time.deltaTime*10);
			}
		}
		else
		{
			float max = Mathf.Clamp(targetPosition, 0, totalHeight - Camera.main.orthographicSize*1.5f);
			targetPosition = Mathf.Lerp(targetPosition, max, Time.deltaTime*10);
			
			Vector3 pos = scroll.localPosition;
			pos.y = Mathf.Lerp(pos.y, targetPosition, Time.deltaTime*10);
			scroll.localPosition = pos;
			
			slidingVert = false;
		}
		
		TouchArray flicks = VoInput.GetFlicks();
		if (flicks.Count()>0 && masterMenu.onChallengeMenu)
		{
			Flick flick = flicks.Get(0) as Flick;
			// Flicks need a steeper ratio (1.25) than drags (1.05) to scroll.
			float ratio = Mathf.Abs(flick.vector.y) / Mathf.Abs(flick.vector.x);
			
			if (ratio > 1.25f && flick.onRelease)
			{
				targetPosition += flick.vector.y * 0.2f;
			}
		}
	}
	
	/// <summary>
	/// After resuming, waits a second before rereading the login state for the achievements button.
	/// </summary>
	IEnumerator OnApplicationPause(bool pause)
	{
		if (!pause)
		{
			yield return new WaitForSeconds(1.0f);
			RefreshAchievementsButton();
		}
	}
	
	/// <summary>
	/// Shows the button when Google or Amazon is logged in, or when GameCircle is available on
	/// Kindle, and hides it otherwise.
	/// </summary>
	public void RefreshAchievementsButton()
	{
		if((BuildManager.type == BuildType.Android_Google || BuildManager.type == BuildType.Android_Amazon) && VoSingleton<GooglePlayData>.I.IsLoggedIn())
			achievementsButton.transform.parent.gameObject.SetActive(true);
		else if(BuildManager.type == BuildType.Android_Kindle && VoSingleton<GameCircleData>.I.IsAvailable())
			achievementsButton.transform.parent.gameObject.SetActive(true);
		else
			achievementsButton.transform.parent.gameObject.SetActive(false);

	}
}
