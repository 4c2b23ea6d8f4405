/*
 * Picks a tile's artwork from its number. The number comes from the slot the tile sits in, or from
 * a rigged value when there is no slot. SetSlot chooses the materials and records artIndex.
 * MakeGold reads that index to swap in gold art, so it has no effect until SetSlot has chosen
 * rank-based art.
 */
using UnityEngine;
using System;

public class ArtTile : Tile
{
	public Material oneArt;
	public Material twoArt;
	public Material[] threeArt;
	public Material[] threeTopArt;
	public Material[] threeGoldArt;
	public Material[] threeTopGoldArt;

	public Renderer quad;
	public Renderer topQuad;

	/// <summary>
	/// -1 means the tile shows the 1 or 2 art, so MakeGold has no gold variant to use.
	/// </summary>
	int artIndex = -1;

	public override void SetSlot(Slot newSlot, int rigVal = 0, SlotType rigType = SlotType.EMPTY)
	{
		// Only clear the old slot's link if it still points at this tile, so a slot already taken
		// by another tile keeps that tile.
		if (slot != null && slot.tile == this) {
			slot.tile = null;
		}

		slot = newSlot;
		
		counting = false;
		
		SlotType type = SlotType.EMPTY;
		int value = 0;
		if (slot != null) {
			value = slot.value;
			type = slot.type;
			slot.tile = this;
		} else if (rigVal != 0) {
			value = rigVal;
			type = (rigType == SlotType.EMPTY) ? SlotType.NUMBER : rigType;
		}

		// A non-number slot returns here, leaving artIndex and the materials from the previous
		// number in place.
		if (type != SlotType.NUMBER) return;

		artIndex = -1;
		if (value == 1) {
			quad.material = oneArt;
			topQuad.enabled = false;
		} else if (value == 2) {
			quad.material = twoArt;
			topQuad.enabled = false;
		} else {
			// Rank minus one indexes the art arrays, clamped so ranks past the last entry reuse
			// the last art and ranks of 1 or below use the first.
			artIndex = Mathf.Clamp(Threes.GetRank(value) - 1, 0, threeArt.Length-1);
			quad.material = threeArt[artIndex];
			topQuad.enabled = threeTopArt[artIndex] != null;
			topQuad.material = threeTopArt[artIndex];
		}

		// Reapplies the current gold state, so a gold tile keeps gold art after moving to a new
		// slot.
		MakeGold(isGold, false);
	}
	
	public override void MakeGold(bool highest, bool force = false)	{
		if (artIndex == -1) return;

		isGold = highest;
		quad.material = highest? threeGoldArt[artIndex]: threeArt[artIndex];
		topQuad.material = highest ? threeTopGoldArt[artIndex] : threeTopArt[artIndex];
	}
}
