using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class TextTests : LookTest {
	// A label as a prefab holds it; forceUpdate stands for the saved pool of letters, built at Start instead.
	static LetterSpacer Label(string text, Action<LetterSpacer> setup = null, bool pool = true) {
		LetterSpacer label = Inactive<LetterSpacer>("Label");
		label.font = new Font("Font");
		label.characterSize = 1;
		label.originalColor = Color.white;
		label.forceUpdate = pool;
		label.text = text;
		if (setup != null) {
			setup(label);
		}
		return label;
	}

	static LetterSpacer Shown(string text, Action<LetterSpacer> setup = null) {
		LetterSpacer label = Label(text, setup);
		label.gameObject.SetActive(true);
		EngineHost.Frame();
		return label;
	}

	// The shown letters, spaces as spaces.
	static string Letters(LetterSpacer label) {
		return string.Concat(label.tmesh.Where(t => t.gameObject.activeSelf).Select(t => t.text == "~" ? " " : t.text));
	}

	// Where the letters sit: x, y pairs.
	static float[] Places(LetterSpacer label, params int[] slots) {
		return slots.SelectMany(i => new[] { label.ttrans[i].localPosition.x, label.ttrans[i].localPosition.y }).ToArray();
	}

	// The stand-in's glyphs are 5 wide and 10 tall at character size 1.
	[Fact]
	public void LettersAreSpacedAndCentred() {
		LetterSpacer label = Shown("AB", l => l.letterSpacing = 1);
		Assert.Equal("AB", Letters(label));
		Assert.Equal(12, label.width);
		Assert.Equal(new float[] { -6, 0, 0, 0 }, Places(label, 0, 1));
		Assert.False(label.tgo[2].activeSelf);
		label.letterSpacing = 3;
		EngineHost.Frame();
		Assert.Equal(new float[] { -8, 0, 0, 0 }, Places(label, 0, 1));

		LetterSpacer right = Shown("AB", l => { l.letterSpacing = 1; l.offset = 1; });
		Assert.Equal(new float[] { 0, 0, 6, 0 }, Places(right, 0, 1));
	}

	[Fact]
	public void TextFitsMaxWidth() {
		LetterSpacer wrapped = Shown("AB CD EF", l => { l.wrap = true; l.maxWidth = 20; l.spaceSize = 4; });
		// Lines "AB ", "CD " and "EF", 14, 14 and 10 wide, each centred and 10 below the one before.
		Assert.Equal(new float[] { -7, 0, -2, 0, -7, -10, -2, -10, -5, -20, 0, -20 }, Places(wrapped, 0, 1, 3, 4, 6, 7));

		LetterSpacer shrunk = Shown("ABCD", l => l.maxWidth = 10);
		Assert.Equal(0.5f, shrunk.tmesh[0].characterSize);
		Assert.Equal(10, shrunk.width);
		Assert.Equal(new float[] { -5, 0, -2.5f, 0, 0, 0, 2.5f, 0 }, Places(shrunk, 0, 1, 2, 3));
	}

	[Fact]
	public void ColorTagsAlphaAndColor() {
		LetterSpacer label = Shown("[color=TEXT_SCORE]AB[/color]C[color=0xFF8000]D[/color]E");
		Assert.Equal("ABCDE", Letters(label));
		Color score = PaletteColors.GetColor(ThreesColor.TEXT_SCORE);
		Color[] expected = { score, score, Color.white, new Color(1, 128 / 255f, 0, 1), Color.white };
		Assert.Equal(expected, label.tmesh.Take(5).Select(t => t.color).ToArray());
		// Plain text after coloured text takes the label's own colour throughout.
		LetterSpacer plain = Shown("[color=TEXT_SCORE]AB[/color]C");
		plain.text = "ABC";
		EngineHost.Frame();
		Assert.All(plain.tmesh.Take(3), t => Assert.Equal(Color.white, t.color));

		label.SetAlpha(0.5f);
		Assert.All(label.tmesh.Take(5), t => Assert.Equal(0.5f, t.color.a));
		Assert.Equal(score.r, label.tmesh[0].color.r);
		label.SetColor(Color.red);
		Assert.All(label.tmesh.Take(5), t => Assert.Equal(new Color(1, 0, 0, 0.5f), t.color));
	}

	[Fact]
	public void SpriteTagPutsSpriteBetweenLetters() {
		LetterSpacer label = Shown("A[sprite=ThreesAtlasPre:threes_pupil1]B", l => l.spaceSize = 4);
		Assert.Equal("AB", Letters(label));
		TwoDeeSprite sprite = Assert.Single(label.sprites);
		Assert.Equal("threes_pupil1", sprite.GetTextureName());
		Assert.Equal(label.transform, sprite.transform.parent);
		Assert.Equal(0.2f, sprite.scaleX);
		// A 5 wide, then the 10 pixel pupil at a fifth of its size, then a space.
		float a = label.ttrans[0].localPosition.x;
		Assert.Equal(a + 5, sprite.trans.localPosition.x);
		Assert.Equal(a + 5 + 2 + 4, label.ttrans[1].localPosition.x);
	}

	[Fact]
	public void ArabicIsShapedRightToLeft() {
		// Seen, lam, alef, meem: initial seen joined to a lam-alef, then a lone meem, drawn from the right.
		LetterSpacer label = Shown("\u0633\u0644\u0627\u0645", l => l.language = Language.Arabic);
		Assert.Equal("\uFEE1\uFEFC\uFEB3", Letters(label));
		Assert.Equal(-0.2f, label.letterSpacing);
		Assert.True(label.ttrans[0].localPosition.x < label.ttrans[1].localPosition.x);
		Assert.True(label.ttrans[1].localPosition.x < label.ttrans[2].localPosition.x);

		// Wrapped after two hard lines: the word after the wrap goes on the line above the one before it.
		LetterSpacer wrapped = Shown("\u0645\n\u0645\n\u0645 \u0645\u0645\u0645", l => { l.language = Language.Arabic; l.wrap = true; l.maxWidth = 16; l.spaceSize = 4; });
		Assert.Equal(-30, wrapped.ttrans[4].localPosition.y);
		Assert.Equal(-20, wrapped.ttrans[8].localPosition.y);
	}

	[Fact]
	public void ReplaceTextAndAlphaHandlerSetTheirTargets() {
		LetterSpacer plain = Label("old", pool: false);
		ReplaceText replace = plain.gameObject.AddComponent<ReplaceText>();
		replace.defaultText = "Hi";
		replace.androidText = "Droid";
		LetterSpacer old = Label("old", pool: false);
		old.gameObject.AddComponent<ReplaceLocalizedText>().defaultText = "Hey";
		plain.gameObject.SetActive(true);
		old.gameObject.SetActive(true);
		EngineHost.Frame();
		Assert.Equal("Droid", Letters(plain));
		Assert.Equal("Hey", Letters(old));

		TwoDeeSprite sprite = Sprite("threes_rankA");
		AlphaHandler alpha = new GameObject("Alpha").AddComponent<AlphaHandler>();
		alpha.sprites = new[] { sprite };
		alpha.texts = new[] { plain };
		alpha.SetAlpha(0.2f);
		EngineHost.Frame();
		Assert.All(MeshOf(sprite).colors32, c => Assert.Equal(51, c.a));
		Assert.All(plain.tmesh.Take(5), t => Assert.Equal(0.2f, t.color.a));
	}

	[Fact]
	public void LocalizedTextShowsKeysInEnglish() {
		LetterSpacer label = Label("", l => l.maxCharacters = 32);
		LocalizedText localized = label.gameObject.AddComponent<LocalizedText>();
		label.gameObject.SetActive(true);
		localized.SetTranslation("GameOver_Title");
		EngineHost.Frame();
		Assert.Equal("Out of Moves!", Letters(label));
		localized.SetTranslation("Not a key");
		EngineHost.Frame();
		Assert.Equal("Not a key", Letters(label));
		localized.ClearField();
		EngineHost.Frame();
		Assert.Equal("", Letters(label));
	}
}
