// Stand-in for the Unity engine (UnityEngine.SystemInfo): fixed values for a plain desktop.
namespace UnityEngine {
	public sealed class SystemInfo {
		public static string deviceModel { get { return "Stand-in PC"; } }
		public static DeviceType deviceType { get { return DeviceType.Desktop; } }
		public static string operatingSystem { get { return "Stand-in OS"; } }
		public static int systemMemorySize { get { return 4096; } }
		public static int graphicsMemorySize { get { return 1024; } }
		public static string graphicsDeviceVersion { get { return "OpenGL 4.1 (stand-in)"; } }
	}
}
