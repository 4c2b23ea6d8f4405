/*
 * Checks that PseudoList deals its items as a bag: with copies 4 and items 1, 2 and 3, each run of
 * twelve draws holds four of each, and a list with no items gives null.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class PseudoListTests {
	static void AssertFourOfEach(PseudoList<int> list) {
		List<int> draws = Enumerable.Range(0, 12).Select(i => list.GetNext()).ToList();
		foreach (int value in new int[] { 1, 2, 3 }) Assert.Equal(4, draws.Count(d => d == value));
		Assert.Equal(12, draws.Count);
	}

	[Fact]
	public void BagGivesFourOfEachAndRefillsItself() {
		var list = new PseudoList<int>(4);
		list.Add(1);
		list.Add(2);
		list.Add(3);
		AssertFourOfEach(list);
		// The second twelve draws come from a refill, so the bag renews itself once emptied.
		AssertFourOfEach(list);
	}

	[Fact]
	public void EmptyListGivesNull() {
		Assert.Null(new PseudoList<object>(4).GetNext());
		Assert.Null(new PseudoList<string>(1).GetNext());
	}
}
