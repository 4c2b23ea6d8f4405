using System.Collections.Generic;

/// <summary>
/// Shuffle bag: each added item goes into the bag copies times, and the bag is drawn in shuffled
/// order. An empty bag is regenerated and reshuffled on the next draw.
/// </summary>
public class PseudoList<T> {
	// The whole state, saved and restored by VoRemember.PseudoListInt.
	public int copies;
	public List<T> items = new List<T>();
	public List<T> bag = new List<T>();
	public int position;

	public PseudoList(int copies) {
		this.copies = copies;
	}

	public void Add(T item) {
		items.Add(item);
	}

	public void Clear() {
		items.Clear();
		bag.Clear();
		position = 0;
	}

	public void GenerateList() {
		bag.Clear();
		position = 0;
		for(int i = 0; i < items.Count; i++) {
			for(int c = 0; c < copies; c++) {
				bag.Add(items[i]);
			}
		}
	}

	// Shuffles the part of the bag not drawn yet.
	public void Shuffle() {
		for(int i = bag.Count - 1; i > position; i--) {
			int j = UnityEngine.Random.Range(position, i + 1);
			T swap = bag[i];
			bag[i] = bag[j];
			bag[j] = swap;
		}
	}

	public T GetNext() {
		if(position >= bag.Count) {
			GenerateList();
			Shuffle();
			if(bag.Count == 0) {
				return default(T);
			}
		}
		return bag[position++];
	}
}
