/*
 * Lists up to thirteen friends of the signed-in player, each with their progress on the "Score"
 * challenge. The row pool is built on first activation, and rows stack downward from startHeight
 * by spacing. Back returns to masterMenu.
 */
using UnityEngine;

public class FriendMenu : Menu
{
	public const int kMaxFriendItems = 13;
	public FriendItem friendTemplate;
	public Transform scroll;
	public LetterSpacer progressText;

	public LocalizedText titleLocalizedText;
	public LocalizedText gauntletLocalizedText;
    public SimpleButton backButton;
    
	public MoreMasterMenu masterMenu;
    
	//config
	public float spacing = 150;
	public float startHeight = 300;
    
	//statics
	public static FriendMenu Load ()
	{
		GameObject go = VoSingleton<Loader>.I.GetGameObject("Menus/Friends");
		return go.GetComponent<FriendMenu>();
	}
	
	void Awake ()
	{
		VoSingleton<Loader>.I.RegisterGameObject("Menus/Friends", gameObject);
		Deactivate();
    }

	private FriendItem[] friends;

	/// <summary>
	/// One row per friend of the signed-in player, with the friend's score challenge if any; none
	/// while signed out.
	/// </summary>
	public override void Activate(Menu deactivate = null)
	{
		base.Activate(deactivate);

		// The pool is built once, reusing the template as row 0 and parenting every row under
		// scroll.
		if (friends == null)
		{
			friends = new FriendItem[kMaxFriendItems];
			friends[0] = friendTemplate;
			for (int i=1; i<kMaxFriendItems; ++i) {
				friends[i] = Instantiate(friendTemplate) as FriendItem;
			}
			for (int i=0; i<kMaxFriendItems; ++i) {
				friends[i].Initialize();
				friends[i].trans.parent = scroll;
			}
		}

		int count = 0;
		if (GameCenterData.loggedIn)
		{
			foreach (var friend in GameCenterData.friendData)
			{
				// Friends beyond the thirteenth are not shown.
				if (count >= kMaxFriendItems) break;

				int progress = 0;
				// Friends with no "Score" entry show 0. If several entries match, the last one
				// wins.
				if (GameCenterData.challengeData.ContainsKey("Score"))
				{
					foreach (var entry in GameCenterData.challengeData["Score"])
					{
						if (entry.playerId == friend.Key) progress = entry.progress;
					}
				}

				friends[count].go.SetActive(true);
				// With the defaults, row 0 sits at 300, row 1 at 150 and row 2 at 0.
				friends[count].trans.localPosition = Vector3.up * (startHeight - spacing * count);
				// Always passed as not challenged, so every row shows its button.
				friends[count].Populate(friend.Value.name, friend.Key, progress, false);
				count += 1;
			}
		}

		for (int i=count; i<kMaxFriendItems; ++i) {
			friends[i].go.SetActive(false);
		}
	}

	public override void OnPress(string button)
	{
		if (button == "Back")
		{
			masterMenu.Activate(this);
		}
	}
}
