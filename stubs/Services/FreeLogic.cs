// Stand-in for the free-edition billing rules (FreeLogic): unpaid, so the game is free.
using UnityEngine;

public static class FreeLogic {
	public static bool returnToMainMenu = false;
	public static int plays;

	public static bool IsFree() {
		return true;
	}

	public static bool IsOnline() {
		return Application.internetReachability != NetworkReachability.NotReachable;
	}

	public static void ModPlays(int delta) {
		plays += delta;
	}
}
