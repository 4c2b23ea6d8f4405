/*
 * Read-only view of the per-camera values that TwoDeeScreenInternal computes in Calculate. Each
 * property returns the matching inherited field, and both overrides simply call the base class.
 * TwoDeeManager creates one per camera and recalculates it every frame.
 */
using UnityEngine;

public class TwoDeeScreen: TwoDeeScreenInternal {
	public bool dirty {
		get { return m_dirty; }
	}
	public float pixelRatio {
		get { return m_pixelRatio; }
	}
	public float width {
		get { return m_width; }
	}
	public float height {
		get { return m_height; }
	}
	public float worldWidth {
		get { return m_worldWidth; }
	}
	public float worldHeight {
		get { return m_worldHeight; }
	}
	public Vector3 cameraPos {
		get { return m_cameraPos; }
	}
	public Vector3 origin {
		get { return m_origin; }
	}
	public Vector3 up {
		get { return m_up; }
	}
	public Vector3 right {
		get { return m_right; }
	}
	public Vector3 forward {
		get { return m_forward; }
	}
	public bool orthographic {
		get { return m_orthographic; }
	}
	
	public override void Calculate(Camera cam) {
		base.Calculate(cam);
	}
	
	public override void OnDrawGizmos() {
		base.OnDrawGizmos();
	}
}
