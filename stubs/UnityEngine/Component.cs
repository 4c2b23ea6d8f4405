// Stand-in for the Unity engine (UnityEngine.Component, Behaviour, MonoBehaviour): scripts on GameObjects.
using System.Collections;
using System.Reflection;

namespace UnityEngine;

public class Component : Object {
	public GameObject gameObject { get; internal set; }

	public Transform transform {
		get { return gameObject.transform; }
	}

	public T GetComponent<T>() {
		return gameObject.GetComponent<T>();
	}

	public Component GetComponent(System.Type type) {
		return gameObject.GetComponent(type);
	}

	public T GetComponentInChildren<T>(bool includeInactive = false) {
		return gameObject.GetComponentInChildren<T>(includeInactive);
	}

	public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
		return gameObject.GetComponentsInChildren<T>(includeInactive);
	}
}

public class Behaviour : Component {
	internal bool m_enabled = true;

	public bool enabled {
		get { return m_enabled; }
		set {
			if (m_enabled == value) return;
			m_enabled = value;
			if (this is MonoBehaviour b) Engine.Sync(b);
		}
	}}

public class MonoBehaviour : Behaviour {
	internal bool awoken;
	internal bool enableSent;
	internal bool started;
	internal bool startQueued;

	public Coroutine StartCoroutine(IEnumerator routine) {
		return Engine.StartCoroutine(this, routine, null);
	}

	// Starts the IEnumerator method of that name (with at most one argument).
	public Coroutine StartCoroutine(string methodName, object value = null) {
		for (System.Type t = GetType(); t != null; t = t.BaseType) {
			foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
				int count = m.GetParameters().Length;
				if (m.Name != methodName || m.ReturnType != typeof(IEnumerator) || count > 1) continue;
				IEnumerator routine = (IEnumerator)m.Invoke(this, count == 0 ? null : new[] { value });
				return Engine.StartCoroutine(this, routine, methodName);
			}
		}
		Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
		return null;
	}

	/// <summary>
	/// Unlike Unity's MonoBehaviour, there is no StopAllCoroutines, and no StopCoroutine that takes
	/// a Coroutine or an IEnumerator.
	/// </summary>
	public void StopCoroutine(string methodName) {
		Engine.StopCoroutines(this, c => c.methodName == methodName);
	}}
