// Stand-in for the Unity engine (UnityEngine.Object): identity, destroyed-equals-null, Instantiate, Destroy.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine;

public class Object {
	internal bool destroyed;
	internal bool destroying;
	internal string m_name = "";

	public Object() {
		Engine.Track(this);
	}

	public string name {
		get { return this is Component c && (object)c.gameObject != null ? c.gameObject.m_name : m_name; }
		set {
			if (this is Component c && (object)c.gameObject != null) c.gameObject.m_name = value;
			else m_name = value;
		}
	}

	public override string ToString() {
		return name + " (" + GetType().FullName + ")";
	}

	public static bool operator ==(Object x, Object y) {
		bool xNull = (object)x == null || x.destroyed;
		bool yNull = (object)y == null || y.destroyed;
		if (xNull || yNull) return xNull && yNull;
		return ReferenceEquals(x, y);
	}

	public static bool operator !=(Object x, Object y) {
		return !(x == y);
	}

	public static implicit operator bool(Object exists) {
		return (object)exists != null && !exists.destroyed;
	}

	public static Object Instantiate(Object original) {
		if (original == null) throw new System.ArgumentException("The Object you want to instantiate is null.");
		GameObject source = original as GameObject ?? (original as Component)?.gameObject;
		if ((object)source == null) {
			// For an object that is neither a GameObject nor a component, the copy here is a
			// shallow MemberwiseClone and shares every reference-type field with the original;
			// Unity's Instantiate gives the copy its own data.
			Object copy = (Object)original.MemberwiseClone();
			Engine.Track(copy);
			copy.m_name = original.m_name + "(Clone)";
			return copy;
		}
		var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
		var pairs = new List<Component>();
		GameObject root = CloneTree(source, null, map, pairs);
		root.m_name = source.m_name + "(Clone)";
		Transform from = source.transform, to = root.transform;
		to.m_pos = from.position;
		to.m_rot = from.rotation;
		to.m_scale = from.lossyScale;
		foreach (Component c in pairs) {
			Component clone = (Component)map[c];
			if (c is Behaviour b) ((Behaviour)clone).m_enabled = b.m_enabled;
			CopyFields(c, clone, map);
		}
		Engine.SyncTree(root);
		return (Object)map[original];
	}

	public static T Instantiate<T>(T original) where T : Object {
		return (T)Instantiate((Object)original);
	}

	static GameObject CloneTree(GameObject source, Transform parent, Dictionary<object, object> map, List<Component> pairs) {
		GameObject go = new GameObject(source.m_name);
		go.m_activeSelf = source.m_activeSelf;
		go.tag = source.tag;
		map[source] = go;
		map[source.transform] = go.transform;
		Transform t = go.transform, st = source.transform;
		t.m_pos = st.m_pos;
		t.m_rot = st.m_rot;
		t.m_scale = st.m_scale;
		if ((object)parent != null) {
			t.m_parent = parent;
			parent.children.Add(t);
		}
		foreach (Component c in source.components) {
			if (c is Transform) continue;
			map[c] = Engine.CreateComponent(go, c.GetType());
			pairs.Add(c);
		}
		foreach (Transform child in st.children) CloneTree(child.gameObject, t, map, pairs);
		return go;
	}

	// Engine components copy all their fields; scripts copy their serialized fields (Unity's rule).
	static void CopyFields(object from, object to, Dictionary<object, object> map) {
		for (System.Type t = from.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType) {
			bool engine = t.Assembly == typeof(Object).Assembly;
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
				if (f.IsInitOnly) continue;
				if (engine || (IsSerializedField(f) && IsSerializableType(f.FieldType))) f.SetValue(to, CopyValue(f.GetValue(from), map));
			}
		}
	}

	// Unity's serializer gives a new script's null serialized fields empty values: "" strings, empty arrays and lists, new [Serializable] objects.
	internal static void FillSerializedDefaults(object o, int depth = 0) {
		if (depth > 7) return;
		for (System.Type t = o.GetType(); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType) {
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
				if (f.IsInitOnly || !IsSerializedField(f) || !IsSerializableType(f.FieldType) || f.GetValue(o) != null) continue;
				System.Type ft = f.FieldType;
				if (ft == typeof(string)) f.SetValue(o, "");
				else if (ft.IsArray) f.SetValue(o, System.Array.CreateInstance(ft.GetElementType(), 0));
				else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(o, System.Activator.CreateInstance(ft));
				else if (ft.IsClass && !typeof(Object).IsAssignableFrom(ft)) {
					object v = Engine.NewInstance(ft);
					f.SetValue(o, v);
					FillSerializedDefaults(v, depth + 1);
				}
			}
		}
	}

	static bool IsSerializedField(FieldInfo f) {
		return (f.IsPublic && !f.IsDefined(typeof(System.NonSerializedAttribute), false)) || f.IsDefined(typeof(SerializeField), false);
	}

	static bool IsSerializableType(System.Type t) {
		if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
		// The element check recurses, so a jagged array or a list of lists counts as serializable
		// in this stub; Unity does not serialize nested containers such as these.
		if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
		if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
		if (t.Assembly == typeof(Object).Assembly && t.IsValueType) return true;
		return t.IsDefined(typeof(System.SerializableAttribute), false) && t.Assembly != typeof(object).Assembly
			&& !t.IsAbstract && !t.ContainsGenericParameters && !typeof(System.Delegate).IsAssignableFrom(t);
	}

	// A reference into the cloned hierarchy becomes its clone; arrays, lists and [Serializable] values are copied deeply.
	static object CopyValue(object v, Dictionary<object, object> map) {
		if (v == null) return null;
		if (v is Object o) return map.TryGetValue(o, out object clone) ? clone : o;
		System.Type t = v.GetType();
		if (t.IsPrimitive || t.IsEnum || v is string) return v;
		if (map.TryGetValue(v, out object done)) return done;
		if (v is System.Array a) {
			System.Array r = System.Array.CreateInstance(t.GetElementType(), a.Length);
			map[v] = r;
			for (int i = 0; i < a.Length; i++) r.SetValue(CopyValue(a.GetValue(i), map), i);
			return r;
		}
		if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
			IList list = (IList)System.Activator.CreateInstance(t);
			map[v] = list;
			foreach (object e in (IList)v) list.Add(CopyValue(e, map));
			return list;
		}
		if (!IsSerializableType(t) || t.Assembly == typeof(Object).Assembly) return v;
		object copy = t.IsValueType ? v : Engine.NewInstance(t);
		if (!t.IsValueType) map[v] = copy;
		CopyFields(v, copy, map);
		return copy;
	}

	public static void Destroy(Object obj) {
		if (obj == null) return;
		if (obj is Transform) {
			Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			return;
		}
		if (!Engine.pendingDestroys.Contains(obj)) Engine.pendingDestroys.Add(obj);
	}

	public static void DestroyImmediate(Object obj) {
		if (obj == null) return;
		if (obj is GameObject go) Engine.DestroyGameObject(go);
		else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
		else if (obj is Component c) Engine.DestroyComponent(c);
		else obj.destroyed = true;
	}

	public static T FindObjectOfType<T>() where T : Object {
		return (T)FindObjectOfType(typeof(T));
	}

	public static Object FindObjectOfType(System.Type type) {
		Object[] all = FindObjectsOfType(type);
		return all.Length > 0 ? all[0] : null;
	}

	// Objects of the loaded scenes on active GameObjects (no assets).
	public static Object[] FindObjectsOfType(System.Type type) {
		var found = new List<Object>();
		foreach (GameObject go in Engine.gameObjects) {
			if (go.destroyed || !go.activeInHierarchy) continue;
			if (type.IsInstanceOfType(go)) found.Add(go);
			foreach (Component c in go.components)
				if (type.IsInstanceOfType(c)) found.Add(c);
		}
		return Engine.ToArray(found, type);
	}
}
