/*
 * Fills one friend row: a name and progress, plus a challenge button. Once the friend is
 * challenged, the button becomes untouchable and transparent and the checkmark shows instead.
 */
using UnityEngine;
using System;

public class FriendItem : MonoBehaviour
{
	public LocalizedText fieldLocalizedName;
	public LetterSpacer fieldProgress;
	public SimpleButton challengeButton;
	public TwoDeeSprite checkmark;

	//internal
	[NonSerialized]	public Transform trans;
	[NonSerialized]	public GameObject go;
	private bool awoken = false;
	
	public void Initialize()
	{
		if (awoken) return;		awoken = true;
		
		trans = transform;		go = gameObject;
	}
	
	public void Populate(string name, string playerId, int progress, bool challenged)
	{
		fieldLocalizedName.SetTranslation(name);
		fieldProgress.text = VoHelp.AddCommas(progress);
		// Forces a text refresh only when the row is active in the hierarchy.
		fieldProgress.forceUpdate = go.activeInHierarchy;
		
		// The button is named after the player id.
		challengeButton.name = playerId;
		challengeButton.touchable = !challenged;
		challengeButton.sprite.color.a = challenged ? 0 : 1;
		challengeButton.sprite.Commit();
		
		checkmark.color.a = challenged ? 1 : 0;
		checkmark.Commit();
	}
}
