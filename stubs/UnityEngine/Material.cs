// Stand-in for the Unity engine (UnityEngine.Material): plain data, renders nothing.
namespace UnityEngine {
	public class Material : Object {
		public Texture mainTexture;
		// The renderer that made this copy through its material getter.
		internal Renderer owner;

		public Material(string name) {
			this.name = name;
		}

		public Material(Material source) {
			name = source.name;
			mainTexture = source.mainTexture;
		}
	}
}
