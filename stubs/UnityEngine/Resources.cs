// Stand-in for the Unity engine (UnityEngine.Resources): the host's registered prefabs, else files under the Resources folder.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine;

public static class Resources {
	internal static readonly Dictionary<string, Object> prefabs = new Dictionary<string, Object>(System.StringComparer.OrdinalIgnoreCase);
	internal static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>(System.StringComparer.OrdinalIgnoreCase);
	static readonly string[] extensions = { ".bytes", ".txt", ".wav", ".mat", ".png" };

	public static Object Load(string path) {
		return Load(path, typeof(Object));
	}

	public static T Load<T>(string path) where T : Object {
		return (T)Load(path, typeof(T));
	}

	public static Object Load(string path, System.Type systemTypeInstance) {
		if (prefabs.TryGetValue(path, out Object prefab) && prefab) {
			if (systemTypeInstance.IsInstanceOfType(prefab)) return prefab;
			if (prefab is GameObject go && typeof(Component).IsAssignableFrom(systemTypeInstance)) return go.GetComponent(systemTypeInstance);
			return null;
		}
		foreach (string ext in extensions) {
			string key = path + ext;
			if (!loaded.TryGetValue(key, out Object asset) || !asset) {
				string file = Path.Combine(EngineHost.resourcesRoot, key);
				if (!File.Exists(file)) continue;
				asset = FromFile(Path.GetFileName(path), ext, File.ReadAllBytes(file));
				loaded[key] = asset;
			}
			if (systemTypeInstance.IsInstanceOfType(asset)) return asset;
		}
		return null;
	}

	static Object FromFile(string name, string ext, byte[] bytes) {
		switch (ext) {
			case ".wav":
				return AudioClip.FromWav(name, bytes);
			case ".mat":
				// The file's contents are ignored for a material in this stub, so only its name is
				// kept; Unity loads the shader and properties saved in the material asset.
				return new Material(name);
			case ".png":
				var texture = new Texture2D(2, 2);
				texture.LoadImage(bytes);
				texture.name = name;
				return texture;
			default:
				return new TextAsset(name, bytes);
		}
	}

	public static Object[] FindObjectsOfTypeAll(System.Type type) {
		return Engine.ToArray(Engine.LiveObjects(type), type);
	}

	// The asset is read again from its file at the next Load.
	public static void UnloadAsset(Object assetToUnload) {
		if (assetToUnload is GameObject || assetToUnload is Component) {
			Debug.LogError("UnloadAsset may only be used on individual assets and can not be used on GameObject's / Components or AssetBundles");
			return;
		}
		foreach (KeyValuePair<string, Object> pair in loaded) {
			if (ReferenceEquals(pair.Value, assetToUnload)) {
				loaded.Remove(pair.Key);
				return;
			}
		}
	}

	public static AsyncOperation UnloadUnusedAssets() {
		// Nothing is unloaded in this stub, and the operation is finished at once; Unity frees
		// assets that nothing references.
		return new AsyncOperation { progress = 1, isDone = true };
	}
}
