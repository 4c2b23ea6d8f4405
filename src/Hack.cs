public static class Hack {
	/// <summary>
	/// Stable sort by value, lowest first; null entries go to the end.
	/// </summary>
	public static void SortSlots(ref Slot[] slots) {
		for(int i = 1; i < slots.Length; i++) {
			Slot slot = slots[i];
			int j = i - 1;
			while(j >= 0 && Later(slots[j], slot)) {
				slots[j + 1] = slots[j];
				j--;
			}
			slots[j + 1] = slot;
		}
	}

	private static bool Later(Slot a, Slot b) {
		if(a == null) return b != null;
		if(b == null) return false;
		return a.value > b.value;
	}
}
