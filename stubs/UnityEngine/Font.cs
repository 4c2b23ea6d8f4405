// Stand-in for the Unity engine (UnityEngine.Font): a name and a material, no glyphs.
namespace UnityEngine {
	public sealed class Font : Object {
		public Material material = new Material("Font Material");

		public Font(string name) {
			this.name = name;
		}
	}
}
