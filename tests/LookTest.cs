using System;
using UnityEngine;
using Xunit;

/// <summary>
/// Tests of the sprites and text: a main camera for TwoDeeManager's screens, the normal palette, and
/// helpers that read what the sprites and labels drew.
/// </summary>
public abstract class LookTest : EngineTest {
	protected LookTest() {
		new GameObject("Camera", typeof(Camera)).tag = "MainCamera";
		TwoDeeManager.SetPalette(string.Empty);
	}

	// An object built inactive, so its fields are set before Awake as a prefab's would be; activate it to wake it.
	protected static T Inactive<T>(string name, params System.Type[] more) where T : Component {
		var go = new GameObject(name);
		go.SetActive(false);
		foreach (System.Type t in more) go.AddComponent(t);
		return go.AddComponent<T>();
	}

	protected static TwoDeeSprite Sprite(string texture, float x = 0, float y = 0) {
		var sprite = new GameObject("Sprite", typeof(TwoDeeSprite)).GetComponent<TwoDeeSprite>();
		sprite.transform.position = new Vector3(x, y, 0);
		sprite.SetTexture(texture);
		return sprite;
	}

	protected static Mesh MeshOf(Component c) {
		return c.GetComponent<MeshFilter>().sharedMesh;
	}

	// The atlas image the sprite's material shows, without the scale suffix.
	protected static string AtlasOf(TwoDeeSprite sprite) {
		string name = sprite.GetComponent<Renderer>().sharedMaterial.mainTexture.name;
		return name.Substring(0, name.Length - TwoDee.ScaleSuffixes[TwoDeeManager.usingScale].Length);
	}

	protected static void Near(float expected, float actual, float precision = 0.001f) {
		Assert.True(Math.Abs(expected - actual) <= precision, "expected " + expected + ", got " + actual);
	}
}
