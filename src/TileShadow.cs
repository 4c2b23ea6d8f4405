using UnityEngine;
using System;

/// <summary>
/// The shadow under a card, on the GameObject of its sprite.
/// </summary>
public class TileShadow : MonoBehaviour {
	[NonSerialized] public Transform trans;
	[NonSerialized] public TwoDeeSprite sprite;
	
	void Awake() {
		trans = transform;
		sprite = GetComponent<TwoDeeSprite>();
	}
}
