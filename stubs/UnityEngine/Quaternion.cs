// Stand-in for the Unity engine (UnityEngine.Quaternion): rotations, Euler angles in Unity's Z-X-Y order.
namespace UnityEngine;

public struct Quaternion {
	public float x;
	public float y;
	public float z;
	public float w;

	public Quaternion(float x, float y, float z, float w) {
		this.x = x;
		this.y = y;
		this.z = z;
		this.w = w;
	}

	public static Quaternion identity {
		get { return new Quaternion(0, 0, 0, 1); }
	}

	public static Quaternion AngleAxis(float angle, Vector3 axis) {
		Vector3 n = axis.normalized;
		float half = angle * Mathf.Deg2Rad * 0.5f, s = Mathf.Sin(half);
		return new Quaternion(n.x * s, n.y * s, n.z * s, Mathf.Cos(half));
	}

	/// <summary>
	/// Read-only here; Unity's eulerAngles can also be set.
	/// </summary>
	public Vector3 eulerAngles {
		get {
			float sinX = 2 * (w * x - y * z);
			float ex, ey, ez;
			if (Mathf.Abs(sinX) > 0.99999f) {
				ex = Mathf.Sign(sinX) * Mathf.PI / 2;
				ey = Mathf.Atan2(-2 * (x * z - w * y), 1 - 2 * (y * y + z * z));
				ez = 0;
			}
			else {
				ex = Mathf.Asin(sinX);
				ey = Mathf.Atan2(2 * (x * z + w * y), 1 - 2 * (x * x + y * y));
				ez = Mathf.Atan2(2 * (x * y + w * z), 1 - 2 * (x * x + z * z));
			}
			return new Vector3(Mathf.Repeat(ex * Mathf.Rad2Deg, 360), Mathf.Repeat(ey * Mathf.Rad2Deg, 360), Mathf.Repeat(ez * Mathf.Rad2Deg, 360));
		}
	}

	public static Quaternion Inverse(Quaternion q) {
		float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
		return n > 0 ? new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n) : identity;
	}

	public static Quaternion operator *(Quaternion a, Quaternion b) {
		return new Quaternion(
			a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
			a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
			a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
			a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
	}

	public static Vector3 operator *(Quaternion q, Vector3 v) {
		// v + 2 * cross(q.xyz, cross(q.xyz, v) + w * v)
		Vector3 u = new Vector3(q.x, q.y, q.z);
		Vector3 t = Vector3.Cross(u, v) * 2;
		return v + t * q.w + Vector3.Cross(u, t);
	}
}
