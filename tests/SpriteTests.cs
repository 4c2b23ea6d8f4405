using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class SpriteTests : LookTest {
	// threes_rankA is 80 x 108 pixels at 1x, at x 570 and y 902 from the top of the 1024 x 2048 atlas; a 1x
	// pixel is one world unit at either scale.
	const float U0 = 570f / 1024, U1 = 650f / 1024, V0 = 1038f / 2048, V1 = 1146f / 2048;

	static void AssertQuad(TwoDeeSprite sprite, float left, float bottom, float right, float top) {
		Vector3[] v = MeshOf(sprite).vertices;
		float[] expected = { right, bottom, left, bottom, left, top, right, top };
		Assert.Equal(4, v.Length);
		for (int i = 0; i < 4; i++) {
			Near(expected[i * 2], v[i].x);
			Near(expected[i * 2 + 1], v[i].y);
		}
	}

	[Fact]
	public void SpriteShowsAtlasRegion() {
		TwoDeeSprite sprite = Sprite("threes_rankA");
		EngineHost.Frame();
		AssertQuad(sprite, -40, -54, 40, 54);
		Vector2[] uv = MeshOf(sprite).uv;
		float[] corners = { U1, V0, U0, V0, U0, V1, U1, V1 };
		for (int i = 0; i < 4; i++) {
			Near(corners[i * 2], uv[i].x, 1e-5f);
			Near(corners[i * 2 + 1], uv[i].y, 1e-5f);
		}
		Assert.Equal("Atlases/ThreesAtlasPre", AtlasOf(sprite));

		sprite.scaleX = 2;
		sprite.scaleY = 0.5f;
		sprite.alignX = TwoDeeAlign.POSITIVE;
		sprite.alignY = TwoDeeAlign.NEGATIVE;
		sprite.Commit();
		EngineHost.Frame();
		AssertQuad(sprite, 0, -54, 160, 0);

		sprite.SetTexture("threes_buttonUp");
		sprite.scaleX = sprite.scaleY = 1;
		sprite.alignX = sprite.alignY = TwoDeeAlign.CENTER;
		EngineHost.Frame();
		AssertQuad(sprite, -90, -28, 90, 28);

		sprite.visible = false;
		Assert.All(MeshOf(sprite).vertices, v => Assert.Equal(new Vector3(4000, 4000, 4000), v));
		sprite.visible = true;
		sprite.SetAtlas("ThreesAtlasPreRed");
		sprite.SetTexture("threes_rankA");
		EngineHost.Frame();
		AssertQuad(sprite, -40, -54, 40, 54);
		Assert.Equal("Atlases/ThreesAtlasPreRed", AtlasOf(sprite));
	}

	[Fact]
	public void ChildSpriteScalesWithParent() {
		TwoDeeSprite parent = Sprite("threes_rankA");
		TwoDeeSprite child = Sprite("threes_pupil1", 10, 0);
		parent.children = new[] { child };
		parent.scaleX = parent.scaleY = 2;
		parent.Commit();
		EngineHost.Frame();
		// 10 x 10 pupil, twice its size and twice as far from the parent's centre.
		AssertQuad(child, 0, -10, 20, 10);

		// Turned a quarter, it lies as far out along its own axes.
		child.transform.rotation = Quaternion.AngleAxis(90, Vector3.forward);
		parent.Commit();
		EngineHost.Frame();
		AssertQuad(child, -10, -20, 10, 0);
	}

	[Fact]
	public void PaletteSwitchesSpritesWhoseTextureItsAtlasHas() {
		TwoDeeSprite card = Sprite("threes_rankA");
		TwoDeeSprite button = Sprite("threes_buttonUp");
		EngineHost.Frame();
		TwoDeeManager.SetPalette("Night");
		TwoDeeSprite later = Sprite("threes_rankB");
		EngineHost.Frame();
		Assert.Equal("Atlases/ThreesAtlasPreNight", AtlasOf(card));
		Assert.Equal("Atlases/ThreesAtlasPreNight", AtlasOf(later));
		Assert.Equal("Atlases/ThreesAtlasPre", AtlasOf(button));
		Assert.Equal(new[] { "threes_rankA", "threes_buttonUp", "threes_rankB" }, new[] { card.GetTextureName(), button.GetTextureName(), later.GetTextureName() });
		TwoDeeManager.SetPalette(string.Empty);
		EngineHost.Frame();
		Assert.Equal("Atlases/ThreesAtlasPre", AtlasOf(card));
	}

	[Fact]
	public void APaletteWithoutItsOwnSingleImageKeepsUsingThePlainOne() {
		string file = Path.Combine(EngineHost.resourcesRoot, "SingleImages", "Portrait_png" + TwoDee.ScaleSuffixes[TwoDeeManager.usingScale] + ".bytes");
		Directory.CreateDirectory(Path.GetDirectoryName(file));
		File.Copy(Path.Combine(EngineHost.resourcesRoot, "Atlases", "ThreesAtlasPre_png.bytes"), file, true);
		try {
			Sprite("threes_rankA");
			TwoDeeManager.SetPalette("Night");
			Material plain = TwoDeeManager.GetMaterial(0, 0, true, "Portrait_png");
			Assert.Equal("Portrait_png", plain.name);
			Assert.Same(plain, TwoDeeManager.GetMaterial(0, 0, true, "Portrait_png"));
		}
		finally {
			File.Delete(file);
		}
	}

	// The threes_rankA quad at (100, 50) spans x 60..140 and y -4..104; the bounds object sits at the origin.
	[Theory]
	[InlineData(0, -50, 200, 200, 6)]	// no crossing, all inside
	[InlineData(0, -50, 120, 200, 9)]	// edge at x 120: one corner out of the upper triangle, two of the lower
	[InlineData(110, 40, 100, 100, 9)]	// a corner of the rect inside the sprite
	[InlineData(200, 200, 10, 10, 3)]	// fully outside: one far-off empty triangle
	public void SpriteIsClippedToBounds(float x, float y, float w, float h, int vertexCount) {
		TwoDeeSprite sprite = Sprite("threes_rankA", 100, 50);
		TwoDeeSpriteBounds bounds = new GameObject("Bounds", typeof(TwoDeeSpriteBounds)).GetComponent<TwoDeeSpriteBounds>();
		bounds.bounds = new Rect(x, y, w, h);
		// An unassigned entry is passed over.
		bounds.sprites = new[] { null, sprite };
		EngineHost.Frames(2);

		Mesh mesh = MeshOf(sprite);
		Vector3[] v = mesh.vertices;
		Vector2[] uv = mesh.uv;
		Assert.Equal(vertexCount, v.Length);
		Assert.Equal(Enumerable.Range(0, vertexCount).ToArray(), mesh.triangles);
		float left = Math.Max(x, 60), right = Math.Min(x + w, 140), bottom = Math.Max(y, -4), top = Math.Min(y + h, 104);
		float area = 0;
		for (int i = 0; i < v.Length; i += 3) {
			area += Math.Abs((v[i + 1].x - v[i].x) * (v[i + 2].y - v[i].y) - (v[i + 2].x - v[i].x) * (v[i + 1].y - v[i].y)) / 2;
		}
		for (int i = 0; i < v.Length; i++) {
			if (right > left && top > bottom) {
				Assert.InRange(v[i].x + 100, left - 0.01f, right + 0.01f);
				Assert.InRange(v[i].y + 50, bottom - 0.01f, top + 0.01f);
				// The texture stays put while the outline shrinks.
				Near(U0 + (v[i].x + 40) / 80 * (U1 - U0), uv[i].x, 1e-5f);
				Near(V0 + (v[i].y + 54) / 108 * (V1 - V0), uv[i].y, 1e-5f);
			}
			else {
				Assert.True(v[i].x > 1000 && v[i].y > 1000);
			}
		}
		Near(Math.Max(right - left, 0) * Math.Max(top - bottom, 0), area, 0.1f);
	}

	// At 8 frames a second a step comes every 8 engine frames; each check falls mid-step.
	[Fact]
	public void AnimationStepsFramesByTime() {
		TwoDeeAnimation anim = Inactive<TwoDeeAnimation>("Face", typeof(TwoDeeSprite));
		anim.animationName = "ani_rank1_idle";
		anim.numFrames = 6;
		anim.framesPerSecond = 8;
		anim.loop = true;
		anim.gameObject.SetActive(true);
		TwoDeeSprite sprite = anim.GetSprite();
		Func<int, string> after = frames => {
			EngineHost.Frames(frames);
			return sprite.GetTextureName().Replace("ani_rank1_idle000", "");
		};
		Assert.Equal("1", after(4));
		Assert.Equal("2", after(8));
		Assert.Equal("6", after(32));
		Assert.Equal("1", after(8));

		anim.Play(-1);
		Assert.Equal("6", after(4));
		Assert.Equal("5", after(8));
		Assert.Equal("1", after(32));
		Assert.Equal("6", after(8));

		anim.loop = false;
		anim.Play();
		Assert.Equal("6", after(44));
		Assert.Equal("6", after(16));
		Assert.False(anim.isPlaying);

		anim.GotoP(0.5f);
		Assert.Equal("4", after(16));
		Assert.False(anim.isPlaying);
	}

	// A sound drives the mouth each time one is attached: a silent one holds the first frame, a loud one after it the last.
	[Fact]
	public void AnimationFollowsEachAttachedSound() {
		TwoDeeAnimation anim = Inactive<TwoDeeAnimation>("Face", typeof(TwoDeeSprite));
		anim.animationName = "ani_rank4_noise";
		anim.numFrames = 5;
		anim.playOnAwake = false;
		anim.gameObject.SetActive(true);
		AudioClip silent = AudioClip.Create("silent", 4410, 1, 44100, false);
		AudioClip loud = LoudClip();
		foreach (AudioClip clip in new[] { silent, loud }) {
			AudioSource source = new GameObject("Voice").AddComponent<AudioSource>();
			source.clip = clip;
			source.Play();
			anim.AttachAudio(source);
			EngineHost.Frames(2);
			Assert.Equal(clip == loud ? "ani_rank4_noise0005" : "ani_rank4_noise0001", anim.GetSprite().GetTextureName());
			EngineHost.Seconds(clip.length + 0.1f);
			Assert.False(anim.playingSound);
		}
	}
}
