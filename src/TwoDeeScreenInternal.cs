/*
 * Measures, from one camera, the screen size, the world size and corner of the visible rectangle
 * on the sprite plane, and the pixels per world unit. These are kept in protected fields for
 * subclasses. Calculate refreshes every value and flags m_dirty when anything changed since its
 * previous call; OnDrawGizmos outlines the stored rectangle.
 */
using UnityEngine;

/// <summary>
/// Screen metrics of one camera, worked out again every frame by TwoDeeManager.LateUpdate.
/// </summary>
public class TwoDeeScreenInternal {
	/// <summary>
	/// True only until the first Calculate, which overwrites it with its own comparison.
	/// </summary>
	protected bool m_dirty = true;
	protected float m_pixelRatio;
	protected float m_width;
	protected float m_height;
	protected float m_worldWidth;
	protected float m_worldHeight;
	protected Vector3 m_cameraPos;
	protected Vector3 m_origin;
	protected Vector3 m_up;
	protected Vector3 m_right;
	protected Vector3 m_forward;
	protected bool m_orthographic;
	
	public virtual void Calculate(Camera cam) {
		float width = Screen.width;
		float height = Screen.height;
		Vector3 cameraPos = cam.transform.position;
		bool orthographic = cam.orthographic;
		
		Vector3 forward = cam.transform.forward;
		Vector3 right = cam.transform.right;
		Vector3 up = cam.transform.up;
		// Measured on the plane through the world origin that faces the camera, where the sprites lie.
		float distance = -(cameraPos.x * forward.x + cameraPos.y * forward.y + cameraPos.z * forward.z);
		Vector3 origin = cam.ViewportToWorldPoint(new Vector3(0f, 0f, distance));
		float worldWidth = (cam.ViewportToWorldPoint(new Vector3(1f, 0f, distance)) - origin).magnitude;
		float worldHeight = (cam.ViewportToWorldPoint(new Vector3(0f, 1f, distance)) - origin).magnitude;
		// Screen pixels per world unit: 1136 pixels over 10 world units gives 113.6.
		float pixelRatio = height / worldHeight;
		
		// Compared before the fields below are overwritten, using exact float equality, so any
		// change at all marks the metrics dirty for this call only.
		m_dirty = width != m_width || height != m_height || worldWidth != m_worldWidth || worldHeight != m_worldHeight
			|| cameraPos != m_cameraPos || origin != m_origin || up != m_up || right != m_right || forward != m_forward
			|| orthographic != m_orthographic;
		m_width = width;
		m_height = height;
		m_worldWidth = worldWidth;
		m_worldHeight = worldHeight;
		m_pixelRatio = pixelRatio;
		m_cameraPos = cameraPos;
		m_origin = origin;
		m_up = up;
		m_right = right;
		m_forward = forward;
		m_orthographic = orthographic;
	}
	
	public virtual void OnDrawGizmos() {
		Vector3 across = m_right * m_worldWidth;
		Vector3 along = m_up * m_worldHeight;
		Gizmos.color = Color.white;
		Gizmos.DrawLine(m_origin, m_origin + across);
		Gizmos.DrawLine(m_origin + across, m_origin + across + along);
		Gizmos.DrawLine(m_origin + across + along, m_origin + along);
		Gizmos.DrawLine(m_origin + along, m_origin);
	}
}
