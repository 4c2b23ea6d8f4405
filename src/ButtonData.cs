/*
 * Stores down and up texture names; Usable is true only when both are non-empty.
 */
using UnityEngine;

[System.Serializable]
public class ButtonData {

	public string downTexture;
	public string upTexture;

	public bool Usable()
	{
		if(string.IsNullOrEmpty(downTexture) == false && string.IsNullOrEmpty(upTexture) == false)
		{
			return true;
		}
		return false;
	}
}
