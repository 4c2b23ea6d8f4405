using System;
using System.Collections.Generic;
using UnityEngine;

namespace Host {
	/// <summary>
	/// The builder toolkit for scenes and prefab assets: what the editor would have saved in a scene
	/// file, made in code. A scene's root objects stay inactive while it is built, so no script wakes
	/// before its fields are set; EndScene then activates them in creation order, parents first, as
	/// a scene load does.
	/// </summary>
	public static class Build {
		public const string kAtlas = "ThreesAtlasPre";

		class Root {
			public GameObject go;
			public bool active;
		}

		static readonly Stack<List<Root>> scenes = new Stack<List<Root>>();
		static Font s_font;

		public static Font font {
			get {
				if (s_font == null) {
					s_font = new Font("Number");
				}
				return s_font;
			}
		}

		/// <summary>
		/// Runs a scene builder: objects made by build are activated once it returns. Scenes loaded
		/// while activating (from an Awake) get a list of their own.
		/// </summary>
		public static void Scene(Action build) {
			scenes.Push(new List<Root>());
			List<Root> roots;
			try {
				build();
			}
			finally {
				roots = scenes.Pop();
			}
			foreach (Root root in roots) {
				if (root.active && root.go != null) {
					root.go.SetActive(true);
				}
			}
		}

		/// <summary>
		/// A new GameObject at a local position under parent. Without a parent it is a scene root
		/// (activated when the scene ends) or, outside any scene, a plain active object.
		/// </summary>
		public static GameObject Go(string name, Transform parent = null, Vector3 position = default(Vector3), bool active = true) {
			GameObject go = new GameObject(name);
			if (parent != null) {
				go.transform.parent = parent;
				go.transform.localPosition = position;
				if (!active) {
					go.SetActive(false);
				}
			} else {
				go.transform.position = position;
				if (scenes.Count > 0) {
					go.SetActive(false);
					scenes.Peek().Add(new Root { go = go, active = active });
				} else if (!active) {
					go.SetActive(false);
				}
			}
			return go;
		}

		public static GameObject Go(string name, Transform parent, float x, float y, float z = 0f) {
			return Go(name, parent, new Vector3(x, y, z));
		}

		/// <summary>
		/// A component of type T on a new GameObject.
		/// </summary>
		public static T Make<T>(string name, Transform parent, Vector3 position = default(Vector3), bool active = true) where T : Component {
			return Go(name, parent, position, active).AddComponent<T>();
		}

		public static T Make<T>(string name, Transform parent, float x, float y, float z = 0f) where T : Component {
			return Make<T>(name, parent, new Vector3(x, y, z));
		}

		/// <summary>
		/// A prefab asset: outside every scene, never woken; only Instantiate uses it. Children made
		/// with Go under it are part of the asset.
		/// </summary>
		public static GameObject Asset(string name) {
			return EngineHost.CreateAsset(name);
		}

		public static void Sprite(TwoDeeSprite sprite, string texture) {
			sprite.SetAtlas(kAtlas);
			if (texture != null) {
				sprite.SetTexture(texture);
			}
		}

		/// <summary>
		/// A TwoDeeSprite showing texture from the atlas (its first texture when null).
		/// </summary>
		public static TwoDeeSprite Sprite(string name, Transform parent, Vector3 position, string texture = null, bool active = true) {
			TwoDeeSprite sprite = Make<TwoDeeSprite>(name, parent, position, active);
			Sprite(sprite, texture);
			return sprite;
		}

		/// <summary>
		/// A plain coloured panel (e.g. a fading overlay), scaled to width by height units.
		/// </summary>
		public static TwoDeeSprite Panel(string name, Transform parent, Vector3 position, Color color, float width, float height, bool active = true) {
			TwoDeeSprite sprite = Sprite(name, parent, position, "threes_buttonUp", active);
			sprite.color = color;
			sprite.scaleX = width / 64f;
			sprite.scaleY = height / 32f;
			return sprite;
		}

		/// <summary>
		/// A LetterSpacer with its pool of TextMesh characters already made, as the editor saves it.
		/// </summary>
		public static LetterSpacer Text(string name, Transform parent, Vector3 position, string text, float characterSize = 4f, int maxCharacters = 32) {
			LetterSpacer label = Make<LetterSpacer>(name, parent, position);
			Text(label, text, characterSize, maxCharacters);
			return label;
		}

		public static LetterSpacer Text(string name, Transform parent, float x, float y, string text, float characterSize = 4f, int maxCharacters = 32) {
			return Text(name, parent, new Vector3(x, y, 0f), text, characterSize, maxCharacters);
		}

		public static void Text(LetterSpacer label, string text, float characterSize, int maxCharacters) {
			label.text = text;
			label.font = font;
			label.characterSize = characterSize;
			label.maxCharacters = maxCharacters;
			label.sprites = new TwoDeeSprite[0];
			label.spriteIndexes = new int[0];
			label.colors = new Color[maxCharacters];
			label.tmesh = new TextMesh[maxCharacters];
			label.ttrans = new Transform[maxCharacters];
			label.tgo = new GameObject[maxCharacters];
			float x = 0f;
			for (int i = 0; i < maxCharacters; i++) {
				label.colors[i] = Color.white;
				GameObject character = Go("Character", label.transform, x, 0f);
				TextMesh mesh = character.AddComponent<TextMesh>();
				mesh.font = font;
				mesh.characterSize = characterSize;
				mesh.richText = false;
				mesh.text = i < label.text.Length ? label.text[i].ToString() : string.Empty;
				label.tmesh[i] = mesh;
				label.ttrans[i] = character.transform;
				label.tgo[i] = character;
				x += characterSize * 5f;
			}
		}

		/// <summary>
		/// A LetterSpacer with the LocalizedText that feeds it.
		/// </summary>
		public static LocalizedText LocalizedText(string name, Transform parent, Vector3 position, string text, float characterSize = 4f, int maxCharacters = 48) {
			LetterSpacer label = Text(name, parent, position, text, characterSize, maxCharacters);
			return label.gameObject.AddComponent<LocalizedText>();
		}

		/// <summary>
		/// A SimpleButton named name (the name its menu's OnPress gets), touchable over width by
		/// height units centred on it, with a label when text is given.
		/// </summary>
		public static SimpleButton Button(string name, Transform parent, Vector3 position, float width, float height, string text = null, bool small = false) {
			GameObject go = Go(name, parent, position);
			TwoDeeSprite sprite = go.AddComponent<TwoDeeSprite>();
			Sprite(sprite, small ? "threes_buttonSmallUp" : "threes_buttonUp");
			SimpleButton button = go.AddComponent<SimpleButton>();
			button.touchRect = new Rect(0f, 0f, width, height);
			button.upTexture = small ? "threes_buttonSmallUp" : "threes_buttonUp";
			button.downTexture = small ? "threes_buttonSmallDown" : "threes_buttonDown";
			button.textDisplace = -4f;
			if (text != null) {
				LetterSpacer label = Text("Label", go.transform, new Vector3(0f, 0f, -1f), text, 4f, 16);
				button.text = label.transform;
			}
			return button;
		}

		/// <summary>
		/// A silent placeholder clip of the given length.
		/// </summary>
		public static AudioClip Silent(string name, float seconds = 0.5f) {
			const int frequency = 22050;
			return AudioClip.Create(name, Mathf.Max(1, (int)(seconds * frequency)), 1, frequency, false);
		}

		public static AudioClip[] Silent(string name, int count, float seconds = 0.5f) {
			AudioClip[] clips = new AudioClip[count];
			for (int i = 0; i < count; i++) {
				clips[i] = Silent(name + (i + 1), seconds);
			}
			return clips;
		}

		public static AudioSource Source(string name, Transform parent, AudioClip clip = null, bool loop = false) {
			AudioSource source = Make<AudioSource>(name, parent);
			source.playOnAwake = false;
			source.clip = clip;
			source.loop = loop;
			return source;
		}
	}
}
