/*
 * Loads VoRemember's saved data at scene start, then clears it.
 */
using UnityEngine;

public class ClearData : MonoBehaviour
{
	void Start()
	{
		VoRemember.Load();
		VoRemember.Clear();
	}
}
