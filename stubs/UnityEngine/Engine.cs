// Stand-in for the Unity engine (player loop): messages, activation, destroys, coroutines, one simulated frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine;

internal static class Engine {
	internal static readonly List<GameObject> gameObjects = new List<GameObject>();
	internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
	internal static readonly List<MonoBehaviour> pendingStarts = new List<MonoBehaviour>();
	internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
	internal static readonly List<Object> pendingDestroys = new List<Object>();
	internal static readonly List<AsyncOperation> pendingLoads = new List<AsyncOperation>();
	internal static readonly List<Event> guiEvents = new List<Event>();
	static readonly List<WeakReference<Object>> allObjects = new List<WeakReference<Object>>();
	static readonly Dictionary<(System.Type, string), MethodInfo> messages = new Dictionary<(System.Type, string), MethodInfo>();
	static int trackedAtLastSweep = 64;

	internal static void Track(Object o) {
		allObjects.Add(new WeakReference<Object>(o));
		if (allObjects.Count > 2 * trackedAtLastSweep) {
			allObjects.RemoveAll(w => !w.TryGetTarget(out Object x) || x.destroyed);
			trackedAtLastSweep = Math.Max(64, allObjects.Count);
		}
	}

	internal static List<Object> LiveObjects(System.Type type) {
		var found = new List<Object>();
		foreach (WeakReference<Object> w in allObjects)
			if (w.TryGetTarget(out Object o) && !o.destroyed && type.IsInstanceOfType(o)) found.Add(o);
		return found;
	}

	// An array whose element type is the asked type, so callers may cast it (Texture2D[]).
	internal static Object[] ToArray(List<Object> list, System.Type type) {
		Object[] result = (Object[])Array.CreateInstance(type, list.Count);
		list.CopyTo(result);
		return result;
	}

	internal static object NewInstance(System.Type type) {
		try {
			return Activator.CreateInstance(type, true);
		}
		catch (MissingMethodException) {
			object o = RuntimeHelpers.GetUninitializedObject(type);
			if (o is Object obj) Track(obj);
			return o;
		}
	}

	internal static Component CreateComponent(GameObject go, System.Type type) {
		if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract) throw new ArgumentException("AddComponent: '" + type.Name + "' is not a component type that can be added.");
		Component c = (Component)NewInstance(type);
		if (c is MonoBehaviour) Object.FillSerializedDefaults(c);
		c.gameObject = go;
		go.components.Add(c);
		if (c is MonoBehaviour b) behaviours.Add(b);
		return c;
	}

	// The GameObject and everything below it, parents first.
	internal static List<GameObject> Subtree(GameObject root) {
		var list = new List<GameObject> { root };
		for (int i = 0; i < list.Count; i++)
			foreach (Transform child in list[i].transform.children) list.Add(child.gameObject);
		return list;
	}

	internal static void SyncTree(GameObject root) {
		foreach (GameObject go in Subtree(root))
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour b) Sync(b);
	}

	// Brings a script's Awake/OnEnable/OnDisable in line with its GameObject's activity and its enabled flag.
	internal static void Sync(MonoBehaviour b) {
		if (b.destroyed) return;
		GameObject go = b.gameObject;
		bool active = go.activeInHierarchy;
		if (!active) StopCoroutines(b, null);
		if (go.isAsset) {
			b.enableSent = false;
			return;
		}
		if (active && !b.awoken) {
			b.awoken = true;
			Send(b, "Awake");
			if (b.destroyed) return;
			active = go.activeInHierarchy;
		}
		bool enable = active && b.m_enabled;
		if (enable && !b.enableSent) {
			b.enableSent = true;
			if (!b.started && !b.startQueued) {
				b.startQueued = true;
				pendingStarts.Add(b);
			}
			Send(b, "OnEnable");
		}
		else if (!enable && b.enableSent) {
			b.enableSent = false;
			Send(b, "OnDisable");
		}
	}

	static MethodInfo FindMessage(System.Type type, string name) {
		if (messages.TryGetValue((type, name), out MethodInfo found)) return found;
		int count = name == "OnApplicationPause" ? 1 : 0;
		for (System.Type t = type; found == null && t != typeof(MonoBehaviour); t = t.BaseType) {
			foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
				if (m.Name == name && m.GetParameters().Length == count && !m.ContainsGenericParameters) {
					found = m;
					break;
				}
			}
		}
		messages[(type, name)] = found;
		return found;
	}

	// Calls a message by name; an exception is logged and the frame goes on; an IEnumerator result runs as a coroutine.
	internal static void Send(MonoBehaviour b, string name, params object[] args) {
		MethodInfo m = FindMessage(b.GetType(), name);
		if (m == null) return;
		object result;
		try {
			result = m.Invoke(b, args.Length == 0 ? null : args);
		}
		catch (TargetInvocationException e) {
			Debug.LogException(e.InnerException);
			return;
		}
		// Any message that returns an IEnumerator becomes a coroutine here. Unity allows this for
		// Start but rejects Update or Awake as coroutines.
		if (result is IEnumerator routine) b.StartCoroutine(routine);
	}

	// Live scene scripts whose OnEnable has run and whose Start is done, in creation order.
	static void SendAll(string name) {
		foreach (MonoBehaviour b in behaviours.ToArray())
			if (!b.destroyed && b.started && b.enableSent) Send(b, name);
	}

	internal static void SendToActive(string name, params object[] args) {
		foreach (MonoBehaviour b in behaviours.ToArray())
			if (!b.destroyed && b.gameObject.activeInHierarchy) Send(b, name, args);
	}

	internal static void DestroyGameObject(GameObject root) {
		if (root.destroyed || root.destroying) return;
		List<GameObject> tree = Subtree(root);
		foreach (GameObject go in tree) go.destroying = true;
		foreach (GameObject go in tree)
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour b && b.enableSent) {
					b.enableSent = false;
					Send(b, "OnDisable");
				}
		foreach (GameObject go in tree)
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour b && b.awoken && !b.destroyed) Send(b, "OnDestroy");
		Transform parent = root.transform.m_parent;
		if ((object)parent != null) parent.children.Remove(root.transform);
		foreach (GameObject go in tree) {
			foreach (Component c in go.components) {
				if (c is MonoBehaviour b) StopCoroutines(b, null);
				c.destroyed = true;
			}
			go.destroyed = true;
		}
	}

	internal static void DestroyComponent(Component c) {
		if (c.destroyed || c.destroying) return;
		c.destroying = true;
		if (c is MonoBehaviour b) {
			if (b.enableSent) {
				b.enableSent = false;
				Send(b, "OnDisable");
			}
			if (b.awoken) Send(b, "OnDestroy");
			StopCoroutines(b, null);
		}
		c.gameObject.components.Remove(c);
		c.destroyed = true;
	}

	internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName) {
		if (routine == null) return null;
		if (owner.destroyed || !owner.gameObject.activeInHierarchy) {
			Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
			return null;
		}
		var c = new Coroutine { owner = owner, methodName = methodName };
		c.stack.Push(routine);
		coroutines.Add(c);
		Step(c);
		return c;
	}

	internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match) {
		foreach (Coroutine c in coroutines)
			if (ReferenceEquals(c.owner, owner) && (match == null || match(c))) c.done = true;
	}

	// Runs a coroutine to its next yield; a yielded IEnumerator runs inside it until it ends.
	static void Step(Coroutine c) {
		while (!c.done) {
			IEnumerator top = c.stack.Peek();
			bool more;
			try {
				more = top.MoveNext();
			}
			catch (Exception e) {
				Debug.LogException(e);
				c.done = true;
				return;
			}
			if (c.done) return;
			if (!more) {
				c.stack.Pop();
				if (c.stack.Count > 0) continue;
				c.done = true;
				// Whoever waits for this coroutine goes on at once.
				foreach (Coroutine waiting in coroutines.ToArray())
					if (waiting.wait == c && !waiting.done && Time.frameCount >= waiting.resumeFrame) Step(waiting);
				return;
			}
			object y = top.Current;
			if (y is IEnumerator nested) {
				c.stack.Push(nested);
				continue;
			}
			c.wait = y;
			c.resumeFrame = Time.frameCount + 1;
			if (y is WaitForSeconds w) c.resumeTime = Time.s_time + w.seconds;
			return;
		}
	}

	/// <summary>
	/// WaitForFixedUpdate, and any other value not tested below, resumes on the next frame here;
	/// Unity resumes WaitForFixedUpdate after the next physics step.
	/// </summary>
	static bool Ready(Coroutine c) {
		if (Time.frameCount < c.resumeFrame) return false;
		if (c.wait is WaitForSeconds) return Time.s_time >= c.resumeTime - 1e-6;
		if (c.wait is AsyncOperation op) return op.isDone;
		if (c.wait is Coroutine other) return other.done;
		return true;
	}

	/// <summary>
	/// No FixedUpdate is ever sent, and no Layout event precedes OnGUI here. Unity runs FixedUpdate
	/// in fixedDeltaTime steps and sends a Layout event before each GUI event.
	/// </summary>
	internal static void Frame() {
		Time.Advance();
		Input.BeginFrame();
		foreach (AsyncOperation op in pendingLoads.ToArray()) op.Advance();
		for (int i = 0; i < pendingStarts.Count; i++) {
			MonoBehaviour b = pendingStarts[i];
			b.startQueued = false;
			if (b.destroyed || b.started || !b.enableSent) continue;
			b.started = true;
			Send(b, "Start");
		}
		pendingStarts.Clear();
		SendAll("Update");
		int count = coroutines.Count;
		for (int i = 0; i < count; i++) {
			// Only coroutines that existed when this loop began are stepped this frame; ones
			// started during Update or inside a step were already run to their first yield when
			// started.
			Coroutine c = coroutines[i];
			if (!c.done && Ready(c)) Step(c);
		}
		coroutines.RemoveAll(c => c.done);
		SendAll("LateUpdate");
		GUI.BeginFrame();
		Event[] events = guiEvents.ToArray();
		guiEvents.Clear();
		foreach (Event e in events) {
			Event.current = e;
			SendAll("OnGUI");
		}
		Event.current = new Event { type = EventType.Repaint };
		SendAll("OnGUI");
		Event.current = null;
		GUI.EndFrame();
		while (pendingDestroys.Count > 0) {
			Object[] doomed = pendingDestroys.ToArray();
			pendingDestroys.Clear();
			foreach (Object o in doomed) Object.DestroyImmediate(o);
		}
		gameObjects.RemoveAll(go => go.destroyed);
		behaviours.RemoveAll(b => b.destroyed);
		AudioSource.AdvanceAll(1 / 60f);
		Input.EndFrame();
	}

	internal static void Reset() {
		foreach (WeakReference<Object> w in allObjects)
			if (w.TryGetTarget(out Object o)) o.destroyed = true;
		allObjects.Clear();
		gameObjects.Clear();
		behaviours.Clear();
		pendingStarts.Clear();
		coroutines.Clear();
		pendingDestroys.Clear();
		pendingLoads.Clear();
		guiEvents.Clear();
		Event.current = null;
		GUI.pendingClick = null;
	}
}

public class YieldInstruction {
}

public sealed class WaitForSeconds : YieldInstruction {
	internal float seconds;

	public WaitForSeconds(float seconds) {
		this.seconds = seconds;
	}
}

public sealed class WaitForFixedUpdate : YieldInstruction {
}

public sealed class Coroutine : YieldInstruction {
	internal MonoBehaviour owner;
	internal string methodName;
	internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
	internal object wait;
	internal int resumeFrame;
	internal double resumeTime;
	internal bool done;

	internal Coroutine() {
	}
}

// A scene load in the background: progress 0.9 a frame later; the scene comes in once allowSceneActivation is true.
public class AsyncOperation : YieldInstruction {
	internal Action activate;
	internal int startFrame;

	public float progress { get; internal set; }
	public bool isDone { get; internal set; }
	public bool allowSceneActivation { get; set; } = true;

	internal void Advance() {
		if (Time.frameCount <= startFrame) return;
		progress = 0.9f;
		if (!allowSceneActivation) return;
		Engine.pendingLoads.Remove(this);
		activate();
		progress = 1;
		isDone = true;
	}
}
