// Stand-in for the Unity engine (UnityEngine.MeshFilter): plain data, renders nothing.
namespace UnityEngine {
	public sealed class MeshFilter : Component {
		[SerializeField] Mesh m_mesh;

		public Mesh sharedMesh {
			get { return m_mesh; }
			set { m_mesh = value; }
		}

		// Like Unity, reading it gives this filter its own copy of the shared mesh, made once.
		public Mesh mesh {
			get {
				if (m_mesh == null) {
					m_mesh = new Mesh();
				}
				else if (m_mesh.owner != this) {
					m_mesh = m_mesh.Clone(m_mesh.name + " Instance");
				}
				m_mesh.owner = this;
				return m_mesh;
			}
			set { m_mesh = value; }
		}
	}
}
