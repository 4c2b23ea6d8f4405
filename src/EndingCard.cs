/*
 * References that Ending uses to move and retexture each pooled card.
 */
using UnityEngine;

public class EndingCard : MonoBehaviour {
	public Transform	trans;
	public TwoDeeSprite	sprite;
}
