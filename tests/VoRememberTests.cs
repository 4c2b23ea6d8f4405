/*
 * Checks VoRemember storage across Restart: plain and crypto ints, bools and strings keep their
 * values, missing keys read as zero, false or empty, and a saved PseudoList resumes its bag
 * exactly.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class VoRememberTests : EngineTest {
	[Fact]
	public void ValuesSurviveRestart() {
		VoRemember.Int("coins", 42);
		VoRemember.Bool("muted", true);
		// The string mixes a tab, a backslash followed by n, and a real newline, all of which must
		// come back unchanged.
		VoRemember.String("name", "Ann\tB\\n\nC");
		// CryptoInt under the same key as Int is kept apart: both 42 and 7 read back.
		VoRemember.CryptoInt("coins", 7);
		Restart();
		Assert.Equal(42, VoRemember.Int("coins"));
		Assert.True(VoRemember.Bool("muted"));
		Assert.Equal("Ann\tB\\n\nC", VoRemember.String("name"));
		Assert.Equal(7, VoRemember.CryptoInt("coins"));
	}

	[Fact]
	public void MissingKeysReadEmpty() {
		Assert.Equal(0, VoRemember.Int("none"));
		Assert.False(VoRemember.Bool("none"));
		Assert.Equal("", VoRemember.String("none"));
		// A missing list comes back empty, so its draw gives 0, the default int.
		Assert.Equal(0, VoRemember.PseudoListInt("none").GetNext());
	}

	[Fact]
	public void SavedPseudoListContinuesWhereItStopped() {
		var list = new PseudoList<int>(4);
		list.Add(1);
		list.Add(2);
		list.Add(3);
		// Five of the twelve draws are taken before saving.
		for (int i = 0; i < 5; i++) list.GetNext();
		VoRemember.PseudoListInt("deck", list);
		Restart();
		PseudoList<int> loaded = VoRemember.PseudoListInt("deck");

		// 7 draws finish the saved bag, the rest come from a refill shuffled with the same seed.
		var expected = new List<int>();
		// The 19 draws are the seven left plus one full refill of twelve, so equal results need
		// the loaded list to keep its items and copies as well as its bag.
		Random.InitState(9);
		for (int i = 0; i < 19; i++) expected.Add(list.GetNext());
		var actual = new List<int>();
		Random.InitState(9);
		for (int i = 0; i < 19; i++) actual.Add(loaded.GetNext());
		Assert.Equal(expected, actual);
	}
}
