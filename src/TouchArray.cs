using System.Collections.Generic;

/// <summary>
/// The gestures VoInput hands out: Slide or Flick objects, the primary touch first.
/// </summary>
public class TouchArray {
	private List<object> gestures = new List<object>();

	public void Add(object gesture) {
		gestures.Add(gesture);
	}

	public int Count() {
		return gestures.Count;
	}

	public object Get(int index) {
		return gestures[index];
	}
}
