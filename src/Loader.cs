using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Registry of the menus that live in scenes loaded on demand or in Resources. A menu not yet
/// registered is made at once, so its Awake has run when the caller uses it: first by loading the
/// menu scene, then from the Resources prefab of the same path.
/// </summary>
public class Loader : VoSingleton<Loader>
{
	private const string kMenuScene = "x2Menus";

	private Dictionary<string, GameObject> objects = new Dictionary<string, GameObject>();
	private List<string> loadedScenes = new List<string>();
	private Dictionary<string, List<System.Action>> waiting = new Dictionary<string, List<System.Action>>();

	public void RegisterGameObject(string path, GameObject go)
	{
		objects[path] = go;
	}

	public GameObject GetGameObject(string path)
	{
		GameObject go = Find(path);
		if (go == null && !IsLoaded(kMenuScene) && !waiting.ContainsKey(kMenuScene))
		{
			Application.LoadLevelAdditive(kMenuScene);
			loadedScenes.Add(kMenuScene);
			go = Find(path);
		}
		if (go == null)
		{
			go = LoadGameObjectResource(path);
		}
		return go;
	}

	/// <summary>
	/// Instantiates the Resources prefab once; later calls return the same object.
	/// </summary>
	public GameObject LoadGameObjectResource(string path)
	{
		GameObject go = Find(path);
		if (go != null)
		{
			return go;
		}

		GameObject prefab = Resources.Load(path) as GameObject;
		go = Instantiate(prefab) as GameObject;
		go.name = prefab.name;
		objects[path] = go;
		return go;
	}

	/// <summary>
	/// Runs onLoaded once the scene is in: at once when it already is, else when its load ends.
	/// </summary>
	public void WaitForAsyncLoad(string sceneName, System.Action onLoaded)
	{
		if (IsLoaded(sceneName))
		{
			onLoaded();
			return;
		}

		List<System.Action> callbacks;
		if (waiting.TryGetValue(sceneName, out callbacks))
		{
			callbacks.Add(onLoaded);
			return;
		}

		callbacks = new List<System.Action>();
		callbacks.Add(onLoaded);
		waiting[sceneName] = callbacks;
		StartCoroutine(LoadAsync(sceneName));
	}

	private IEnumerator LoadAsync(string sceneName)
	{
		AsyncOperation operation = Application.LoadLevelAdditiveAsync(sceneName);
		yield return operation;

		loadedScenes.Add(sceneName);
		List<System.Action> callbacks = waiting[sceneName];
		waiting.Remove(sceneName);
		for (int i = 0; i < callbacks.Count; i++)
		{
			callbacks[i]();
		}
	}

	private bool IsLoaded(string sceneName)
	{
		return loadedScenes.Contains(sceneName);
	}

	private GameObject Find(string path)
	{
		GameObject go;
		if (objects.TryGetValue(path, out go) && go != null)
		{
			return go;
		}
		return null;
	}
}
