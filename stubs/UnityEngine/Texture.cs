// Stand-in for the Unity engine (UnityEngine.Texture): plain data, renders nothing.
namespace UnityEngine {
	public class Texture : Object {
		protected Texture() {
			name = "";
		}

		public virtual int width { get { return 0; } }
		public virtual int height { get { return 0; } }
	}
}
