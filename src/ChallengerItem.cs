/*
 * Shows one challenger: a name, progress with commas, a checkmark when beaten, and an optional
 * portrait read from a file path. The value field keeps the progress for ChallengeItem's sort.
 */
using UnityEngine;
using System;
using System.IO;

public class ChallengerItem : MonoBehaviour
{
	public Renderer portrait;

	public LocalizedText fieldNameLocalizedText;
	public LetterSpacer fieldProgress;
	public TwoDeeSprite checkmark;
	
	//internal
	[System.NonSerialized] public int value;
	[System.NonSerialized] public Transform trans;
	[System.NonSerialized]	public GameObject go;
	private bool awoken = false;
	private Texture2D portraitTexture;
	
	public void Initialize()
	{
		if (awoken) return;		awoken = true;
		
		trans = transform;		go = gameObject;
	}
	
	public void Populate(string name, int progress, bool complete, string portraitPath)
	{
		value = progress;

		fieldNameLocalizedText.SetTranslation(name);
		fieldProgress.text = VoHelp.AddCommas(progress);
		fieldProgress.forceUpdate = true;
		
		// Alpha toggles the checkmark without disabling its object.
		checkmark.color.a = complete ? 1: 0;
		checkmark.Commit();
		
		// The previous portrait is freed, so a rebuilt row keeps no texture it no longer shows.
		if (portraitTexture != null) Destroy(portraitTexture);
		
		// An empty path, a missing file, or data that fails to decode all hide the portrait.
		if (portraitPath == string.Empty)
		{
			portrait.enabled = false;
		}
		else
		{
			if (!File.Exists(portraitPath)) 
			{
				portrait.enabled = false;
				return;
			}

			byte[] data = File.ReadAllBytes(portraitPath);
			// Stored in portraitTexture even if decoding fails, so the next Populate destroys it.
			// LoadImage resizes the zero-size texture to the image.
			Texture2D texture = portraitTexture = new Texture2D(0, 0);
			if (!texture.LoadImage(data))
			{
				portrait.enabled = false;
				return;
			}
			
			portrait.enabled = true;
			portrait.material.mainTexture = texture;
		}
		

	}
}
