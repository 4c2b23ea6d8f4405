/*
 * Serializable slot contents; EMPTY is first, so it is the default.
 */
using UnityEngine;

[System.Serializable]
public enum SlotType
{
	EMPTY,
	NUMBER,
	STONE,
	POWERUP
}
