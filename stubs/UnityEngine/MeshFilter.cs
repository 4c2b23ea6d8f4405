// Stand-in for the Unity engine (UnityEngine.MeshFilter): plain data, renders nothing.
namespace UnityEngine {
	public sealed class MeshFilter : Component {
		[SerializeField] Mesh m_mesh;

		public Mesh sharedMesh {
			get { return m_mesh; }
			set { m_mesh = value; }
		}
	}
}
