// Stand-in for the Unity engine (UnityEngine.Collider): shape data only, no physics.
namespace UnityEngine {
	public class Collider : Component {
		// World-space box around a BoxCollider's box; a point at the transform for other colliders.
		public Bounds bounds {
			get {
				BoxCollider box = this as BoxCollider;
				if (box == null) {
					return new Bounds(transform.position, Vector3.zero);
				}
				return Renderer.WorldBounds(transform, Renderer.BoxCorners(box.center, box.size));
			}
		}
	}
}
