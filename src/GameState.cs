/*
 * Serializable game states; PLAYING is first, so it is the default.
 */
using UnityEngine;

[System.Serializable]
public enum GameState
{
	PLAYING,
	LOST,
	MENU,
	HOLD,
}
