// Stand-in for the Unity engine (UnityEngine.Camera): orthographic view maths from the transform's position, no rendering.
using System.Collections.Generic;

namespace UnityEngine;

public class Camera : Behaviour {
	public bool orthographic = true;
	public float orthographicSize = 5;

	public float aspect {
		get { return (float)Screen.width / Screen.height; }
	}

	// The first enabled camera on an active GameObject tagged MainCamera.
	public static Camera main {
		get {
			foreach (Camera c in allCameras)
				if (c.gameObject.tag == "MainCamera") return c;
			return null;
		}
	}

	public static Camera[] allCameras {
		get {
			var found = new List<Camera>();
			foreach (GameObject go in Engine.gameObjects) {
				if (go.destroyed || !go.activeInHierarchy) continue;
				foreach (Component c in go.components)
					if (c is Camera cam && cam.m_enabled) found.Add(cam);
			}
			return found.ToArray();
		}
	}

	/// <summary>
	/// Ignores the camera's rotation, projection and viewport rect: z is simply added to the
	/// position's z. Unity measures z along the camera's facing and honours a perspective field of
	/// view.
	/// </summary>
	public Vector3 ViewportToWorldPoint(Vector3 position) {
		Vector3 p = transform.position;
		float h = orthographicSize * 2;
		return new Vector3(p.x + (position.x - 0.5f) * h * aspect, p.y + (position.y - 0.5f) * h, p.z + position.z);
	}

	public Vector3 WorldToViewportPoint(Vector3 position) {
		Vector3 p = transform.position;
		float h = orthographicSize * 2;
		return new Vector3((position.x - p.x) / (h * aspect) + 0.5f, (position.y - p.y) / h + 0.5f, position.z - p.z);
	}

	public Vector3 ScreenToWorldPoint(Vector3 position) {
		return ViewportToWorldPoint(new Vector3(position.x / Screen.width, position.y / Screen.height, position.z));
	}

	public Vector3 WorldToScreenPoint(Vector3 position) {
		Vector3 v = WorldToViewportPoint(position);
		return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
	}
}
