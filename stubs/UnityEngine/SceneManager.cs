// Stand-in for the Unity engine (UnityEngine.SceneManagement.SceneManager): scenes are the host's registered builders.
namespace UnityEngine.SceneManagement;

public static class SceneManager {
	// Destroys the scene's objects (not assets), then builds the named scene.
	public static void LoadScene(string sceneName) {
		System.Action build = EngineHost.SceneBuilder(sceneName);
		if (build == null) return;
		foreach (GameObject go in Engine.gameObjects.ToArray()) {
			if (!go.destroyed && (object)go.transform.parent == null && !go.isAsset) Object.DestroyImmediate(go);
		}
		build();
	}
}
