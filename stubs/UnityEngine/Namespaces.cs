// Stand-in for the Unity engine (UnityEngine.UI, UnityEngine.Assertions): imported by the game, nothing in them used.
namespace UnityEngine.UI {
	internal static class Placeholder {
	}
}

namespace UnityEngine.Assertions {
	internal static class Placeholder {
	}
}
