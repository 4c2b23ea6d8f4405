using UnityEngine;

/// <summary>
/// One instance of T per scene, reached through I. Unity gives no Awake order between objects, so
/// I finds the scene instance on first use, and makes one on a new GameObject when there is none.
/// </summary>
public class VoSingleton<T> : MonoBehaviour where T : MonoBehaviour {
	private static T instance;

	public static T I {
		get {
			// A destroyed instance compares equal to null and is looked up again.
			if(instance == null) {
				instance = FindObjectOfType<T>();
				if(instance == null) {
					instance = new GameObject(typeof(T).Name).AddComponent<T>();
				}
			}
			return instance;
		}
	}

	// A duplicate keeps the first instance as I.
	public virtual void Awake() {
		if(instance == null) {
			instance = this as T;
		}
	}
}
