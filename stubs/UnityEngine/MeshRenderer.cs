// Stand-in for the Unity engine (UnityEngine.MeshRenderer): plain data, renders nothing.
namespace UnityEngine {
	public class MeshRenderer : Renderer {
	}
}
