// Stand-in for the Unity engine (UnityEngine.Transform): plain data, position/rotation/scale through the parent chain.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine;

public class Transform : Component, IEnumerable {
	internal Vector3 m_pos;
	internal Quaternion m_rot = Quaternion.identity;
	internal Vector3 m_scale = Vector3.one;
	internal Transform m_parent;
	internal readonly List<Transform> children = new List<Transform>();

	internal Transform() {
	}

	public bool hasChanged { get; set; } = true;

	// Every change moves this transform and all below it.
	void Changed() {
		hasChanged = true;
		foreach (Transform child in children) child.Changed();
	}

	public Vector3 localPosition {
		get { return m_pos; }
		set { m_pos = value; Changed(); }
	}

	public Quaternion localRotation {
		get { return m_rot; }
		set { m_rot = value; Changed(); }
	}

	public Vector3 localScale {
		get { return m_scale; }
		set { m_scale = value; Changed(); }
	}

	public Vector3 position {
		get { return (object)m_parent == null ? m_pos : m_parent.TransformPoint(m_pos); }
		set { localPosition = (object)m_parent == null ? value : m_parent.InverseTransformPoint(value); }
	}

	public Quaternion rotation {
		get { return (object)m_parent == null ? m_rot : m_parent.rotation * m_rot; }
		set { localRotation = (object)m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
	}

	public Vector3 lossyScale {
		get { return (object)m_parent == null ? m_scale : Vector3.Scale(m_parent.lossyScale, m_scale); }
	}

	public Vector3 right {
		get { return rotation * Vector3.right; }
	}

	public Vector3 up {
		get { return rotation * Vector3.up; }
	}

	public Vector3 forward {
		get { return rotation * Vector3.forward; }
	}

	public Vector3 TransformPoint(Vector3 position) {
		Vector3 p = m_pos + m_rot * Vector3.Scale(m_scale, position);
		return (object)m_parent == null ? p : m_parent.TransformPoint(p);
	}

	public Vector3 InverseTransformPoint(Vector3 position) {
		if ((object)m_parent != null) position = m_parent.InverseTransformPoint(position);
		Vector3 p = Quaternion.Inverse(m_rot) * (position - m_pos);
		return new Vector3(Divide(p.x, m_scale.x), Divide(p.y, m_scale.y), Divide(p.z, m_scale.z));
	}

	static float Divide(float a, float b) {
		return b == 0 ? 0 : a / b;
	}

	public Transform parent {
		get { return m_parent; }
		set { SetParent(value, true); }
	}

	public void SetParent(Transform parent, bool worldPositionStays) {
		if ((object)parent == m_parent) return;
		for (Transform p = parent; (object)p != null; p = p.m_parent) {
			if (p == this) {
				Debug.LogError("Cannot parent a transform to itself or to one of its children.");
				return;
			}
		}
		Vector3 pos = position, scale = lossyScale;
		Quaternion rot = rotation;
		if ((object)m_parent != null) m_parent.children.Remove(this);
		m_parent = parent;
		if ((object)parent != null) parent.children.Add(this);
		if (worldPositionStays) {
			position = pos;
			rotation = rot;
			Vector3 s = (object)parent == null ? Vector3.one : parent.lossyScale;
			m_scale = new Vector3(Divide(scale.x, s.x), Divide(scale.y, s.y), Divide(scale.z, s.z));
		}
		Changed();
		Engine.SyncTree(gameObject);
	}

	public int childCount {
		get { return children.Count; }
	}

	public Transform GetChild(int index) {
		// An index out of range throws the List's ArgumentOutOfRangeException in this stub, unlike
		// Unity, which throws a UnityException saying the transform child is out of bounds.
		return children[index];
	}

	// A name or a path of names ("a/b") below this transform.
	public Transform Find(string name) {
		Transform t = this;
		foreach (string part in name.Split('/')) {
			Transform next = null;
			foreach (Transform child in t.children) {
				if (child.name == part) {
					next = child;
					break;
				}
			}
			if ((object)next == null) return null;
			t = next;
		}
		return t;
	}

	public IEnumerator GetEnumerator() {
		// This enumerates a copy of the child list, so children that are reparented or removed
		// during the loop are still visited. Unity's enumerator reads the live children by index,
		// so it can skip some when the list changes during the loop.
		return children.ToArray().GetEnumerator();
	}
}
