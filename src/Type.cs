/*
 * Tile kinds, marked serializable: empty, number, stone, power-up.
 */
using UnityEngine;

[System.Serializable]
public enum Type
{
	EMPTY,
	NUMBER,
	STONE,
	POWERUP
}
