/*
 * Static store shared by all sprites. It picks a resolution scale, loads the base materials, and
 * builds and caches materials and textures for each atlas and each single image. It keeps one
 * TwoDeeScreen per camera up to date and pushes palette changes to registered sprites. Update
 * clears a flag so that only the first LateUpdate call in each frame does the per-frame work.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class TwoDeeManager {
	public static int usingScale;
	public static string usingPalette;
	public static Material[] baseMaterials;
	public static Material[][] materials;
	public static TwoDeeScreen[] screens;
	public static bool isOpenGL;
	public static bool globalDirty;
	public static Dictionary<string, Material> singleImageMat;
	static bool updated;
	static bool drawnGizmos;
	static Texture2D[] textures;
	static List<TwoDeeSpriteInternal> activeSprites;
	
	static TwoDeeManager() {
		activeSprites = new List<TwoDeeSpriteInternal>();
		usingScale = 0;
		usingPalette = string.Empty;
		isOpenGL = SystemInfo.graphicsDeviceVersion.Contains("OpenGL");
		singleImageMat = new Dictionary<string, Material>();
		FreshData();
	}
	
	public static void FreshData() {
		AndroidScreenDpi dpi = AndroidHelper.GetScreenDPI();
		// High-resolution assets are chosen at 240 dpi or more with a maximum texture size above
		// 2048, or in the editor when ForceHD is set.
		if (dpi >= AndroidScreenDpi.DPI_240 && AndroidHelper.GetMaxTextureSize() > 2048) {
			usingScale = 1;
		}
		else {
			usingScale = 0;
		}
		if (Application.isEditor && TwoDee.ForceHD) {
			usingScale = 1;
		}
		// The sizes are fixed at two base materials and five atlas slots, and the atlas and
		// baseMaterial indices given to GetMaterial must fall within them. Rebuilding these arrays
		// discards the cached atlas textures and materials.
		baseMaterials = new Material[2];
		for (int i = 0; i < 2; i++) {
			baseMaterials[i] = Resources.Load(TwoDee.MaterialPath[i], typeof(Material)) as Material;
			Assert(baseMaterials[i] != null, "Material at " + TwoDee.MaterialPath[i] + " not found!");
		}
		materials = new Material[5][];
		for (int i = 0; i < 5; i++) {
			materials[i] = new Material[2];
		}
		textures = new Texture2D[5];
	}
	
	public static void SetupScreens() {
		int numCameras = Camera.allCameras.Length;
		screens = new TwoDeeScreen[numCameras];
		for (int i = 0; i < numCameras; i++) {
			screens[i] = new TwoDeeScreen();
			screens[i].Calculate(Camera.allCameras[i]);
		}
	}
	
	public static Rect GetTextureData(int atlas, int texture, bool singleImageOverride) {
		int[] data = TwoDee.AtlasData[atlas][usingScale];
		// AtlasData holds four ints per texture (x, y, width, height), so texture 3 reads entries
		// 12 to 15.
		int i = texture * 4;
		return new Rect(data[i + 0], data[i + 1], data[i + 2], data[i + 3]);
	}
	
	public static void ReportDefaultTexture(int atlasIndex, Material material) {
		if (material == null) {
			return;
		}
		if (material.mainTexture == null) {
			return;
		}
		string atlasName = "Atlases/" + TwoDee.AtlasNames[atlasIndex] + TwoDee.ScaleSuffixes[usingScale];
		Texture2D defaultTex = (Texture2D)material.mainTexture;
		
		// A material's own texture is kept and cached when its name matches the expected atlas for
		// the current scale, ignoring case. Otherwise, outside the editor, it is detached and
		// destroyed.
		if (string.Compare(defaultTex.name, atlasName, true) == 0) {
			if (textures[atlasIndex] == null) {
				textures[atlasIndex] = defaultTex;
			}
		}
		else if (Application.isEditor == false) {
			material.mainTexture = null;
			UnityEngine.Object.Destroy(defaultTex);
			Resources.UnloadAsset(defaultTex);
		}
	}
	
	public static Material GetMaterial(int atlas, int baseMaterial, bool useSingleImage, string singleImage) {
		Texture2D atlasTexture;
		Material mat;

		if (useSingleImage) {
			string imageName = singleImage;
			if (string.IsNullOrEmpty(usingPalette) == false) {
				// The palette goes in before "_png", so "hero_png" with palette "red" becomes
				// "herored_png". The name must contain "_png".
				imageName = imageName.Insert(imageName.IndexOf("_png"), usingPalette);
			}
			string askedName = imageName;
			if (singleImageMat.ContainsKey(imageName)) {
				Material cachedMat = singleImageMat[imageName];
				if (cachedMat != null) {
					return cachedMat;
				}
			}
			string singleImgKey = "SingleImages/" + imageName + TwoDee.ScaleSuffixes[usingScale];
			TextAsset img = Resources.Load<TextAsset>(singleImgKey);
			// With no paletted version, the plain image is loaded instead.
			if (img == null) {
				imageName = singleImage;
				singleImgKey = "SingleImages/" + singleImage + TwoDee.ScaleSuffixes[usingScale];
				img = Resources.Load<TextAsset>(singleImgKey);
			}
			Assert(img != null, "Image at " + singleImgKey + " not found!");
			atlasTexture = new Texture2D(2, 2, TextureFormat.ARGB32, false);
			atlasTexture.LoadImage(img.bytes);
			atlasTexture.name = imageName;
			Resources.UnloadAsset(img);
			
			mat = new Material(baseMaterials[0]);
			mat.mainTexture = atlasTexture;
			mat.name = imageName;
			// Cached under the name actually loaded and under the name asked for, so a palette
			// fallback is found again without loading it anew.
			singleImageMat[imageName] = mat;
			singleImageMat[askedName] = mat;
			return mat;
		}
		string atlasKey = "Atlases/" + TwoDee.AtlasNames[atlas] + TwoDee.ScaleSuffixes[usingScale];
		atlasTexture = textures[atlas];
		// Each atlas PNG is decoded once from a TextAsset and shared by every material built on
		// that atlas.
		if (atlasTexture == null) {
			TextAsset pngTexAsset = Resources.Load<TextAsset>(atlasKey + "_png");
			Assert(pngTexAsset != null, "Atlas at " + atlasKey + "_png not found!");
			atlasTexture = new Texture2D(2, 2, TextureFormat.ARGB32, false);
			atlasTexture.LoadImage(pngTexAsset.bytes);
			Resources.UnloadAsset(pngTexAsset);
			atlasTexture.name = atlasKey;
			textures[atlas] = atlasTexture;
		}
		
		mat = materials[atlas][baseMaterial];
		if (mat == null) {
			mat = new Material(baseMaterials[baseMaterial]);
			mat.mainTexture = atlasTexture;
			mat.name = atlasKey;
			materials[atlas][baseMaterial] = mat;
		}
		
		return mat;
	}
	
	public static Vector2 GetAtlasSize(int atlas, int baseMaterial, bool singleImageOverride, string singleImage) {
		Material mat = GetMaterial(atlas, baseMaterial, singleImageOverride, singleImage);
		return new Vector2(mat.mainTexture.width, mat.mainTexture.height);
	}
	
	public static float GetScaleDensity() {
		return TwoDee.ScaleDensities[usingScale];
	}
	
	/// <summary>
	/// Only logs the error; the caller continues afterwards.
	/// </summary>
	public static void Assert(bool condition, string reason) {
		if (condition == false) {
			Debug.LogError(reason);
		}
	}
	
	public static void Update() {
		updated = false;
	}
	
	public static void LateUpdate() {
		if (updated == true) {
			return;
		}
		updated = true;
		drawnGizmos = false;
		if (globalDirty) {
			FreshData();
		}
		int numCameras = Camera.allCameras.Length;
		// The screens are rebuilt when the camera count changes; otherwise each one is
		// recalculated in place.
		if (screens == null || numCameras != screens.Length) {
			SetupScreens();
		}
		else {
			for (int i = 0; i < numCameras; i++) {
				screens[i].Calculate(Camera.allCameras[i]);
			}
		}
	}
	
	public static void OnDrawGizmos() {
		// LateUpdate resets this flag, so gizmos are drawn once per frame however many objects
		// call this.
		if (drawnGizmos == true) {
			return;
		}
		drawnGizmos = true;
		if (screens != null) {
			for (int i = 0; i < screens.Length; i++) {
				screens[i].OnDrawGizmos();
			}
		}
	}
	
	public static void RegisterSprite(TwoDeeSpriteInternal sprite) {
		activeSprites.Add(sprite);
		// Palettes are applied to new sprites only in play mode.
		if (Application.isPlaying) {
			sprite.SetPalette(usingPalette);
		}
	}
	
	public static void UnregisterSprite(TwoDeeSpriteInternal sprite) {
		activeSprites.Remove(sprite);
	}
	
	public static void SetPalette(string palette) {
		usingPalette = palette;
		for (int i = 0; i < activeSprites.Count; i++) {
			activeSprites[i].SetPalette(palette);
		}
	}
	
	public static string GetCurrentPalette() {
		return usingPalette;
	}
}
