/*
 * Builds the challenge screen. Its rows are a score row, a best-card row, and one row per tile
 * type with a count, a record or challenge data. Each row is a ChallengeItem that lays out its own
 * challengers and reports its height. The rows are stacked by those heights inside a scroll
 * transform. Update rebuilds the list whenever GameCenterData reports newer data, and drives drag,
 * flick and eased scrolling.
 */
using UnityEngine;
using System;

/// <summary>
/// One leaderboard entry; ChallengeItem and FriendMenu read its playerId and progress.
/// </summary>
public class ChallengeData
{
	public int progress;
	public uint hash;
	
	public string playerId = string.Empty;
}

/// <summary>
/// View fields for one row of MoreChallengesMenu. That menu fills trans, go, progress and
/// leaderboardId at runtime.
/// </summary>
public class SimpleChallenge : MonoBehaviour
{
	public LetterSpacer titleText;
	public LocalizedText titleLocalizedText;
	public LetterSpacer progressText;
	public LetterSpacer challengeText;
	public SimpleButton button;

	//internal
	[NonSerialized]	public Transform trans;
	[NonSerialized]	public GameObject go;
	[NonSerialized] public float height;
	[NonSerialized] public int progress;
	[NonSerialized] public string leaderboardId;
}

public class ChallengeMenu : Menu
{
	public LocalizedText titleLocalizedText;
	public ChallengeItem challengeTemplate;
	public Transform scroll;

	//internal
	private float targetPosition;
	private ChallengeItem[] challenges;
	private int activeChallenges;
	/// <summary>
	/// Realtime of the last build, compared with GameCenterData.lastUpdate to trigger a rebuild.
	/// </summary>
	private float lastBuild;
	private float totalHeight;
	private bool awoken = false;
	
	//statics
	public static ChallengeMenu Load ()
	{
		GameObject go = VoSingleton<Loader>.I.GetGameObject("Menus/ChallengeGame");
		return go.GetComponent<ChallengeMenu>();
	}
	
	void Awake ()
	{
		VoSingleton<Loader>.I.RegisterGameObject("Menus/ChallengeGame", gameObject);
		// Registered before hiding so that Load can find the object later.
		Deactivate();
	}
	
	public void Initialize()
	{
		if (awoken) return;		awoken = true;
		
		// Fourteen pooled rows, with the template reused as row 0.
		challenges = new ChallengeItem[14];
		
		challenges[0] = challengeTemplate;
		for (int i=1; i<14; ++i) {
			challenges[i] = Instantiate(challengeTemplate) as ChallengeItem;
		}

		for (int i=0; i<14; ++i) {
			challenges[i].Initialize();
			challenges[i].trans.parent = scroll;
		}
		
		titleLocalizedText.SetTranslation("Challenges_Title_Android");
	}
	
	public override void Activate(Menu deactivate = null)
	{
		base.Activate(deactivate);
		
		//compute challenge results
		BuildChallengers();
		
		// Each activation starts the list scrolled to the top.
		scroll.localPosition = Vector3.zero;
		targetPosition = 0;
		
		VoBinding.ScreenPoint("Challenge Menu");
	}
	
	public void BuildChallengers()
	{
		Initialize();
		
		lastBuild = Time.realtimeSinceStartup;
		
		string scoreText = VoSingleton<Localizer>.I.GetTranslation("Challenges_CurrentScore");
		string bestCardText = VoSingleton<Localizer>.I.GetTranslation("Challenges_Best_Card");
		
		//score
		challenges[0].go.SetActive(true);
		// Row 0 compares the current score with the stored high score. Row 1 compares the value of
		// the highest rank in play with the recorded rank.
		challenges[0].Setup(scoreText, "Score", Threes.score, Threes.GetLeaderboard().GetHighScore());
		
		//card
		challenges[1].go.SetActive(true);
		challenges[1].Setup(bestCardText, "Rank", Threes.GetValue(VoSingleton<Threes>.I.GetHighestRank()), Threes.GetValue(VoRemember.Int("RecordRank")));
		
		activeChallenges = 2;
		
		//most cards
		for (int i=1; i<=Threes.kMaxSupportedTiles; ++i)
		{
			int current = VoSingleton<Threes>.I.CountRanks(i);
			string leaderboardId = "MostRank" + i;
			int highest = VoRemember.CryptoInt("RecordMost" + i);
			
			//if this is a new card, we want to show it so you can challenge the previous highest number
			if (highest > 0 || current > 0 || (GameCenterData.loggedIn && GameCenterData.challengeData.ContainsKey(leaderboardId)))
			{
				challenges[activeChallenges].go.SetActive(true);
				
				string title = VoSingleton<Localizer>.I.GetTranslation("Challenges_Best_TileCount");
				title = VoSingleton<Localizer>.I.Replace(title, Threes.GetValue(i).ToString());
				
				challenges[activeChallenges].Setup(title, leaderboardId, current, highest);
				activeChallenges += 1;
			}
		}
		
		//layout accordingly
		totalHeight = 0;
		// Each row sits below the previous one by that row's height. For example, heights 240 and
		// 270 put the third row at -510.
		for (int i=0; i<activeChallenges; ++i)
		{
			challenges[i].trans.localPosition = -Vector3.up * totalHeight;
			totalHeight += challenges[i].height;
		}
		
		// Unused pooled rows are hidden.
		for (int i=activeChallenges; i<14; ++i) {
			challenges[i].go.SetActive(false);
		}
	}
	
	public override void Deactivate()
	{
		base.Deactivate();
	}
	
	public override void	OnPress(string	button)
	{
		switch(button)
		{
		case "Back":
			// Back reloads the game, shows the midgame menu at once and allows pausing again.
			VoSingleton<Threes>.I.LoadGame();
			VoSingleton<Threes>.I.ui.midMenu.Activate(this);
			VoSingleton<Threes>.I.ui.midMenu.QuickShow();
			VoSingleton<Threes>.I.AllowPause(true);
			break;
		}
	}
	
	public override void Update()
	{
		base.Update();

		if (lastBuild < GameCenterData.lastUpdate)
		{
			BuildChallengers();
		}
		
		TouchArray slides = VoInput.GetSlides();
		// While dragging, the list follows the finger directly, and the target eases toward the
		// current position.
		if (slides.Count()>0)
		{
			Slide slide = slides.Get(0) as Slide;
			bool moved = slide.moved;
			Vector2 delta = VoInput.WorldPos(slide.curPos) - VoInput.WorldPos(slide.prevPos);
			
			if (moved)
			{
				scroll.localPosition += Vector3.up * delta.y;
				targetPosition = Mathf.Lerp(targetPosition, scroll.localPosition.y, Time.deltaTime*10);
			}
		}
		else
		{
			// After release, the target is clamped between 0 and totalHeight minus 1.5 times the
			// camera's orthographic size, so the list cannot scroll above its start or past its
			// end. Both the target and the position ease with factor deltaTime*10.
			float max = Mathf.Clamp(targetPosition, 0, totalHeight - Camera.main.orthographicSize*1.5f);
			targetPosition = Mathf.Lerp(targetPosition, max, Time.deltaTime*10);
			
			Vector3 pos = scroll.localPosition;
			pos.y = Mathf.Lerp(pos.y, targetPosition, Time.deltaTime*10);
			scroll.localPosition = pos;
		}
		
		// Flick scale shrinks on wider screens and is capped at 1.5. A width of 1536 gives 1, and
		// a width of 768 would give 2 but is capped at 1.5.
		float multi = Mathf.Min((1536f)/Screen.width, 1.5f);
		
		TouchArray flicks = VoInput.GetFlicks();
		if (flicks.Count()>0)
		{
			Flick flick = flicks.Get(0) as Flick;
			if (flick.onRelease)
			{
				targetPosition += flick.vector.y * 0.2f * multi;
			}
		}
			
		// Escape acts as Back, except while the camera is moving.
		if  (activated && Input.GetKeyDown(KeyCode.Escape) && !GameCamera.moving)
		{
			OnPress("Back");
		}
	}
}
