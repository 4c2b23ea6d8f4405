// Stand-in for the Unity engine (UnityEngine.TextAsset): a named block of bytes.
using System.Text;

namespace UnityEngine {
	public class TextAsset : Object {
		byte[] data;

		public TextAsset(string name, byte[] bytes) {
			this.name = name;
			data = bytes ?? new byte[0];
		}

		public byte[] bytes { get { return data; } }

		public string text { get { return Encoding.UTF8.GetString(data).TrimStart('\uFEFF'); } }
	}
}
