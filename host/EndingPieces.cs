/*
 * Builds the ending's object tree under a parent: a fully transparent panel at the back, two cards
 * built the same way, a spinner holding two sprites, a choir of three audio sources and a jingle
 * clip. All of these are wired into the Ending's fields before Build returns it.
 */
using UnityEngine;

namespace Host {
	/// <summary>
	/// The Ending object of x1Game, hidden until two 6144s are on the board: the white veil, the
	/// final card, the spinner and the choir.
	/// </summary>
	public static class EndingPieces {
		/// <summary>
		/// Everything is parented under the Ending's own transform, so moving or hiding that one
		/// object carries the whole set. The veil starts at zero alpha.
		/// </summary>
		public static Ending Build(Transform parent) {
			Ending ending = Host.Build.Make<Ending>("Ending", parent, new Vector3(0f, 0f, -200f), false);
			Transform trans = ending.transform;
			ending.whiteness = Host.Build.Panel("Whiteness", trans, new Vector3(0f, 0f, 5f), new Color(1f, 1f, 1f, 0f), 1400f, 2400f);
			ending.card = Card("Card", trans);
			ending.prefabCard = Card("PrefabCard", trans);
			ending.spinner = Host.Build.Go("Spinner", trans).transform;
			ending.spinnerPieces = new TwoDeeSprite[] {
				Host.Build.Sprite("Piece0", ending.spinner, new Vector3(0f, 200f, 0f), "end_finalCard"),
				Host.Build.Sprite("Piece1", ending.spinner, new Vector3(0f, -200f, 0f), "end_finalCard")
			};
			Choir choir = Host.Build.Make<Choir>("Choir", trans);
			choir.startSource = Host.Build.Source("Start", choir.transform, Host.Build.Silent("choirStart", 2f));
			choir.midSource = Host.Build.Source("Mid", choir.transform, Host.Build.Silent("choirMid", 2f), true);
			choir.endSource = Host.Build.Source("End", choir.transform, Host.Build.Silent("choirEnd", 2f));
			ending.choir = choir;
			ending.endingJingle = Host.Build.Silent("endingJingle", 3f);
			return ending;
		}

		/// <summary>
		/// Caches the card's transform in card.trans and gives the card one sprite at its centre.
		/// </summary>
		static EndingCard Card(string name, Transform parent) {
			EndingCard card = Host.Build.Make<EndingCard>(name, parent);
			card.trans = card.transform;
			card.sprite = Host.Build.Sprite("Sprite", card.transform, Vector3.zero, "end_finalCard");
			return card;
		}
	}
}
