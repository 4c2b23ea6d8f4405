// Stand-in for the Unity engine (UnityEngine.Vector2): a 2D vector with Unity's operators and conversions.
using System.Globalization;

namespace UnityEngine;

public struct Vector2 {
	public float x;
	public float y;

	public Vector2(float x, float y) {
		this.x = x;
		this.y = y;
	}

	public float this[int index] {
		get { return index == 0 ? x : index == 1 ? y : throw new System.IndexOutOfRangeException("Invalid Vector2 index!"); }
		set {
			if (index == 0) x = value;
			else if (index == 1) y = value;
			else throw new System.IndexOutOfRangeException("Invalid Vector2 index!");
		}
	}

	public static Vector2 zero { get { return new Vector2(0, 0); } }
	public static Vector2 one { get { return new Vector2(1, 1); } }
	public static Vector2 up { get { return new Vector2(0, 1); } }
	public static Vector2 right { get { return new Vector2(1, 0); } }

	public float sqrMagnitude {
		get { return x * x + y * y; }
	}

	public float magnitude {
		get { return Mathf.Sqrt(sqrMagnitude); }
	}

	public Vector2 normalized {
		get {
			float m = magnitude;
			return m > 1e-5f ? this / m : zero;
		}
	}

	public static Vector2 Lerp(Vector2 a, Vector2 b, float t) {
		t = Mathf.Clamp01(t);
		return new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t);
	}

	public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
	public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
	public static Vector2 operator -(Vector2 a) { return new Vector2(-a.x, -a.y); }
	public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
	public static Vector2 operator /(Vector2 a, float d) { return new Vector2(a.x / d, a.y / d); }
	public static bool operator ==(Vector2 lhs, Vector2 rhs) { return (lhs - rhs).sqrMagnitude < 1e-10f; }
	public static bool operator !=(Vector2 lhs, Vector2 rhs) { return !(lhs == rhs); }
	public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
	public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }

	public override bool Equals(object other) {
		return other is Vector2 v && x.Equals(v.x) && y.Equals(v.y);
	}

	public override int GetHashCode() {
		return x.GetHashCode() ^ (y.GetHashCode() << 2);
	}

	public override string ToString() {
		return "(" + x.ToString("F1", CultureInfo.InvariantCulture) + ", " + y.ToString("F1", CultureInfo.InvariantCulture) + ")";
	}
}
