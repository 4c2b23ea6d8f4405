// Stand-in for the Unity engine (UnityEngine.TextMesh): plain data; its size comes from a fixed glyph box.
namespace UnityEngine {
	[RequireComponent(typeof(MeshRenderer))]
	public sealed class TextMesh : Component {
		// Every character is this many characterSizes wide, every line this many tall.
		const float charWidth = 5f;
		const float lineHeight = 10f;

		public string text = "";
		public Font font;
		public float characterSize = 1f;
		public Color color = Color.white;
		public bool richText = true;
		public TextAnchor anchor = TextAnchor.UpperLeft;

		// Corners of the text's box in local space, placed around the pivot by the anchor; none for empty text.
		internal Vector3[] LocalCorners() {
			string[] lines = (text ?? "").Split('\n');
			int longest = 0;
			foreach (string line in lines) {
				longest = Mathf.Max(longest, line.Length);
			}
			if (longest == 0) {
				return new Vector3[0];
			}
			float w = longest * characterSize * charWidth;
			float h = characterSize * lineHeight * lines.Length;
			int column = (int)anchor % 3;
			int row = (int)anchor / 3;
			Vector3 center = new Vector3(w * 0.5f * (1 - column), h * 0.5f * (row - 1), 0f);
			return Renderer.BoxCorners(center, new Vector3(w, h, 0f));
		}
	}
}
