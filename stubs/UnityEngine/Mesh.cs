// Stand-in for the Unity engine (UnityEngine.Mesh): plain data, renders nothing.
namespace UnityEngine {
	public sealed class Mesh : Object {
		Vector3[] m_vertices = new Vector3[0];
		Vector3[] m_normals = new Vector3[0];
		Vector2[] m_uv = new Vector2[0];
		Color32[] m_colors32 = new Color32[0];
		int[] m_triangles = new int[0];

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

		public void MarkDynamic() {
		}

		/// <summary>
		/// This does nothing in this stub; Unity recomputes the mesh bounds from its vertices.
		/// </summary>
		public void RecalculateBounds() {
		}

		static T[] Copy<T>(T[] source) {
			return source == null ? new T[0] : (T[])source.Clone();
		}
	}
}
