// Stand-in for the Unity engine (UnityEngine.Rect, Bounds): plain rectangles and boxes.
namespace UnityEngine;

public struct Rect {
	public float x;
	public float y;
	public float width;
	public float height;

	public Rect(float x, float y, float width, float height) {
		this.x = x;
		this.y = y;
		this.width = width;
		this.height = height;
	}

	/// <summary>
	/// Read-only here, as are yMin, xMax and yMax; in Unity, setting any of the four moves that
	/// edge.
	/// </summary>
	public float xMin {
		get { return x; }
	}

	public float yMin {
		get { return y; }
	}

	public float xMax {
		get { return x + width; }
	}

	public float yMax {
		get { return y + height; }
	}

	public Vector2 center {
		get { return new Vector2(x + width / 2, y + height / 2); }
		set { x = value.x - width / 2; y = value.y - height / 2; }
	}

	public bool Contains(Vector2 point) {
		return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
	}

	public bool Contains(Vector3 point) {
		return Contains((Vector2)point);
	}

	public static bool operator ==(Rect lhs, Rect rhs) {
		return lhs.x == rhs.x && lhs.y == rhs.y && lhs.width == rhs.width && lhs.height == rhs.height;
	}

	public static bool operator !=(Rect lhs, Rect rhs) {
		return !(lhs == rhs);
	}

	public override bool Equals(object other) {
		return other is Rect r && this == r;
	}

	public override int GetHashCode() {
		return x.GetHashCode() ^ (width.GetHashCode() << 2) ^ (y.GetHashCode() >> 2) ^ (height.GetHashCode() >> 1);
	}
}

public struct Bounds {
	public Vector3 center;
	public Vector3 extents;

	public Bounds(Vector3 center, Vector3 size) {
		this.center = center;
		extents = size * 0.5f;
	}

	/// <summary>
	/// Read-only here, as are min and max; Unity's Bounds lets all three be set.
	/// </summary>
	public Vector3 size {
		get { return extents * 2; }
	}

	public Vector3 min {
		get { return center - extents; }
	}

	public Vector3 max {
		get { return center + extents; }
	}
}
