// Stand-in for the Unity engine (UnityEngine.GameObject): components, activation, tags.
using System.Collections.Generic;

namespace UnityEngine;

public sealed class GameObject : Object {
	internal readonly List<Component> components = new List<Component>();
	internal bool m_activeSelf = true;
	internal bool assetFlag;

	public Transform transform { get; }
	/// <summary>
	/// Any string is accepted as a tag in this stub, unlike Unity, which throws when the tag is not
	/// defined in the project's tag list.
	/// </summary>
	public string tag { get; set; } = "Untagged";

	public GameObject() : this("New Game Object") {
	}

	public GameObject(string name) {
		m_name = name;
		transform = new Transform();
		transform.gameObject = this;
		components.Add(transform);
		Engine.gameObjects.Add(this);
	}

	public GameObject(string name, params System.Type[] components) : this(name) {
		foreach (System.Type t in components) AddComponent(t);
	}

	public bool activeSelf {
		get { return m_activeSelf; }
	}

	public bool activeInHierarchy {
		get {
			if (!m_activeSelf) return false;
			Transform p = transform.m_parent;
			return (object)p == null ? !assetFlag : p.gameObject.activeInHierarchy;
		}
	}

	// A prefab asset, or a part of one: never active in a scene, gets no messages.
	internal bool isAsset {
		get {
			Transform p = transform.m_parent;
			return assetFlag || ((object)p != null && p.gameObject.isAsset);
		}
	}

	public void SetActive(bool value) {
		if (m_activeSelf == value) return;
		m_activeSelf = value;
		Engine.SyncTree(this);
	}

	public T AddComponent<T>() where T : Component {
		return (T)AddComponent(typeof(T));
	}

	public Component AddComponent(System.Type componentType) {
		foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true)) {
			// Only the first type named by each RequireComponent is added in this stub; Unity adds
			// every type the attribute names.
			if (r.m_Type0 != null && GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
		}
		Component c = Engine.CreateComponent(this, componentType);
		if (c is MonoBehaviour b) Engine.Sync(b);
		return c;
	}

	public T GetComponent<T>() {
		foreach (Component c in components)
			if (c is T t) return t;
		return default(T);
	}

	public Component GetComponent(System.Type type) {
		foreach (Component c in components)
			if (type.IsInstanceOfType(c)) return c;
		return null;
	}

	public T GetComponentInChildren<T>(bool includeInactive = false) {
		T[] all = GetComponentsInChildren<T>(includeInactive);
		return all.Length > 0 ? all[0] : default(T);
	}

	// Self first, then the children depth first; inactive objects only when asked.
	public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
		var found = new List<T>();
		foreach (GameObject go in Engine.Subtree(this)) {
			if (!includeInactive && !go.activeInHierarchy) continue;
			foreach (Component c in go.components)
				if (c is T t) found.Add(t);
		}
		return found.ToArray();
	}
}
