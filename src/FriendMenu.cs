using UnityEngine;

/// <summary>
/// Registers itself with the loader under "Menus/Friends" and starts hidden.
/// </summary>
public class FriendMenu : Menu
{
	/// <summary>
	/// Upper bound on friend rows this menu can hold.
	/// </summary>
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
		// Hidden at load so it only appears when activated.
		Deactivate();
    }
}
