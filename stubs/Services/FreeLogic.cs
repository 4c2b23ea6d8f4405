// Stand-in for the free-edition billing rules (FreeLogic): unpaid, so the game is free; plays are counted.
using UnityEngine;

public static class FreeLogic {
	// Nothing in the program buys the paid edition; only a test sets this.
	public static bool paid = false;
	public static int plays = 0;
	public static bool returnToMainMenu = false;

	public static bool IsFree() {
		return !paid;
	}

	public static bool IsOnline() {
		return Application.internetReachability != NetworkReachability.NotReachable;
	}

	public static void ModPlays(int delta) {
		plays += delta;
	}
}
