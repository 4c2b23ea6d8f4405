using UnityEngine;

[System.Serializable]
public class Slot {
	/* Variables associated with this slot */
	public int value;
	public bool gold;
	public SlotType type;
	public int team;
	public Transform sprite;
	public TwoDeeSprite twodee;
	public Tile tile;
	public Vector2 coords;

	public Slot(Vector2 coords) {
		this.coords = coords;
	}

	public Slot(Slot slot) {
		Copy(slot);
	}

	/* Applies a simple value copy between this slot and another. May change
	 * later. */
	public void Copy(Slot from) {
		this.value = from.value;
		this.type = from.type;
		this.coords = from.coords;
		this.gold = from.gold;
		this.team = from.team;
	}

	/* Clears the slot of associated values and optionally hides the attached tile */
	public void Clear(bool hideTile = false) {
		if(tile && hideTile) {
			tile.Hide();
			tile = null;
		}

		value = 0;
		type = SlotType.EMPTY;
		gold = false;
		team = 0;
	}

	public void Highlight(bool highlighted) {
	}

	/* Returns whether this slot holds no value (type == SlotType.EMPTY) */
	public bool IsEmpty() {
		return type == SlotType.EMPTY;
	}

	/* Returns whether this slot can be moved into */
	public bool CanMove() {
		return type != SlotType.STONE;
	}

	public bool CanWrap() {
		return false;
	}

	/* Returns whether this slot can be exited in a certain direction, excluding
	 * the movement of that slot itself */
	public bool CanExit(Vector2 moveDir) {
		return Threes.fleeBoard;
	}

	public bool IsThree() {
		// A tile counts as a three when it is a number that is a positive multiple of 3.
		return type == SlotType.NUMBER && value > 0 && value % 3 == 0;
	}

	/* Returns whether two slot's values can merge together. */
	public static bool CanMerge(Slot slot1, Slot slot2) {
		// Slots of different non-zero teams never merge; team 0 merges with any team.
		if(slot1.team != 0 && slot2.team != 0 && slot1.team != slot2.team) return false;

		// Power-ups only merge with power-ups of the same value.
		if(slot1.type == SlotType.POWERUP && slot2.type == SlotType.POWERUP) return Mathf.Abs(slot1.value - slot2.value) == 0;
		// Two threes merge freely unless onlyMergeSame requires equal values; other numbers merge
		// only when their sum is a multiple of 3, e.g. 1 and 2.
		if(slot1.IsThree() && slot2.IsThree()) return Threes.settings.onlyMergeSame ? Mathf.Abs(slot1.value - slot2.value) == 0 : true;
		else return slot1.type == SlotType.NUMBER && slot2.type == SlotType.NUMBER && (slot1.value + slot2.value) % 3 == 0;
	}
}
