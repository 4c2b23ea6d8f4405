// Stand-in for the Unity engine (UnityEngine.Renderer): plain data, renders nothing.
using UnityEngine.Rendering;

namespace UnityEngine {
	public class Renderer : Component {
		public bool enabled = true;
		public bool receiveShadows = true;
		public ShadowCastingMode shadowCastingMode = ShadowCastingMode.On;
		[SerializeField] Material m_material;

		public Material sharedMaterial {
			get { return m_material; }
			set { m_material = value; }
		}

		// Like Unity, reading it gives this renderer its own copy of the shared material, made once.
		public Material material {
			get {
				if (m_material != null && m_material.owner != this) {
					Material copy = new Material(m_material);
					copy.name = m_material.name + " (Instance)";
					copy.owner = this;
					m_material = copy;
				}
				return m_material;
			}
			set { m_material = value; }
		}

		// World-space box around the mesh of this object's MeshFilter, else around its TextMesh's text.
		public Bounds bounds {
			// Boxes every mesh vertex after transforming it, where Unity boxes the eight corners
			// of the mesh's local bounds, so a rotated object can get a smaller box here than in
			// Unity.
			get {
				MeshFilter filter = GetComponent<MeshFilter>();
				if (filter != null && filter.sharedMesh != null) {
					return WorldBounds(transform, filter.sharedMesh.vertices);
				}
				TextMesh text = GetComponent<TextMesh>();
				if (text != null) {
					return WorldBounds(transform, text.LocalCorners());
				}
				return new Bounds(transform.position, Vector3.zero);
			}
		}

		internal static Bounds WorldBounds(Transform t, Vector3[] localPoints) {
			if (localPoints.Length == 0) {
				return new Bounds(t.position, Vector3.zero);
			}
			Vector3 min = t.TransformPoint(localPoints[0]);
			Vector3 max = min;
			for (int i = 1; i < localPoints.Length; i++) {
				Vector3 p = t.TransformPoint(localPoints[i]);
				min = new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), Mathf.Min(min.z, p.z));
				max = new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), Mathf.Max(max.z, p.z));
			}
			return new Bounds((min + max) * 0.5f, max - min);
		}

		internal static Vector3[] BoxCorners(Vector3 center, Vector3 size) {
			Vector3[] corners = new Vector3[8];
			for (int i = 0; i < 8; i++) {
				corners[i] = new Vector3(
					center.x + size.x * ((i & 1) == 0 ? -0.5f : 0.5f),
					center.y + size.y * ((i & 2) == 0 ? -0.5f : 0.5f),
					center.z + size.z * ((i & 4) == 0 ? -0.5f : 0.5f));
			}
			return corners;
		}
	}
}
