/*
 * Serializable list of seven move outcomes, from SHIFT through SHRINK.
 */
using UnityEngine;

[System.Serializable]
public enum MoveResult
{
	SHIFT,
	SQUISH,
	MERGE_SHIFT,
	MERGE_SQUISH,
	WRAP,
	EXIT,
	SHRINK,
}
