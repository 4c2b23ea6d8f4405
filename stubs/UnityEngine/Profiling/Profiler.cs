// Stand-in for the Unity engine (UnityEngine.Profiling.Profiler): memory sizes estimated from the objects' data.
namespace UnityEngine.Profiling {
	public sealed class Profiler {
		public static long GetRuntimeMemorySizeLong(Object o) {
			if (o is Texture2D texture) {
				long bytes = (long)texture.width * texture.height * 4;
				return texture.mipmapCount > 1 ? bytes * 4 / 3 : bytes;
			}
			if (o is Mesh mesh) {
				return mesh.vertexCount * 48L + mesh.triangles.Length * 4L;
			}
			if (o is AudioClip clip) {
				return (long)clip.samples * clip.channels * 4;
			}
			if (o is TextAsset asset) {
				return asset.bytes.Length;
			}
			return 0;
		}
	}
}
