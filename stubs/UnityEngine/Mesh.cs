// Stand-in for the Unity engine (UnityEngine.Mesh): plain data, renders nothing.
namespace UnityEngine {
	public sealed class Mesh : Object {
		Vector3[] m_vertices = new Vector3[0];
		Vector3[] m_normals = new Vector3[0];
		Vector2[] m_uv = new Vector2[0];
		Color32[] m_colors32 = new Color32[0];
		int[] m_triangles = new int[0];
		// The filter that made this copy through its mesh getter.
		internal MeshFilter owner;

		public Mesh() {
			name = "";
		}

		// Like Unity, the arrays go in and out as copies.
		public Vector3[] vertices { get { return Copy(m_vertices); } set { m_vertices = Copy(value); } }
		public Vector3[] normals { get { return Copy(m_normals); } set { m_normals = Copy(value); } }
		public Vector2[] uv { get { return Copy(m_uv); } set { m_uv = Copy(value); } }
		public Color32[] colors32 { get { return Copy(m_colors32); } set { m_colors32 = Copy(value); } }
		public int[] triangles { get { return Copy(m_triangles); } set { m_triangles = Copy(value); } }
		public int vertexCount { get { return m_vertices.Length; } }
		public Bounds bounds { get; set; }

		public void MarkDynamic() {
		}

		public void RecalculateBounds() {
			if (m_vertices.Length == 0) {
				bounds = new Bounds(Vector3.zero, Vector3.zero);
				return;
			}
			Vector3 min = m_vertices[0];
			Vector3 max = min;
			foreach (Vector3 v in m_vertices) {
				min = new Vector3(Mathf.Min(min.x, v.x), Mathf.Min(min.y, v.y), Mathf.Min(min.z, v.z));
				max = new Vector3(Mathf.Max(max.x, v.x), Mathf.Max(max.y, v.y), Mathf.Max(max.z, v.z));
			}
			bounds = new Bounds((min + max) * 0.5f, max - min);
		}

		public void Clear() {
			m_vertices = new Vector3[0];
			m_normals = new Vector3[0];
			m_uv = new Vector2[0];
			m_colors32 = new Color32[0];
			m_triangles = new int[0];
			bounds = new Bounds(Vector3.zero, Vector3.zero);
		}

		internal Mesh Clone(string cloneName) {
			Mesh mesh = new Mesh();
			mesh.name = cloneName;
			mesh.m_vertices = Copy(m_vertices);
			mesh.m_normals = Copy(m_normals);
			mesh.m_uv = Copy(m_uv);
			mesh.m_colors32 = Copy(m_colors32);
			mesh.m_triangles = Copy(m_triangles);
			mesh.bounds = bounds;
			return mesh;
		}

		static T[] Copy<T>(T[] source) {
			return source == null ? new T[0] : (T[])source.Clone();
		}
	}
}
