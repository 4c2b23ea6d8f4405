using UnityEngine;

namespace Host {
	/// <summary>
	/// Scene x2Layouts: the FaceLayout with the card layouts of the twelve ranks. Texture names are
	/// those of the TwoDee tables; positions are card units from the card's centre.
	/// </summary>
	public static class LayoutsScene {
		public const string kName = "x2Layouts";

		public static void Build() {
			FaceLayout layout = Host.Build.Make<FaceLayout>("FaceLayout", null);
			layout.atlas = Host.Build.kAtlas;
			layout.shadowPrefab = Prefabs.Shadow;
			layout.data = new FaceLayout.FaceData[Threes.kMaxSupportedTiles];
			for (int rank = 1; rank <= Threes.kMaxSupportedTiles; rank++) {
				layout.data[rank - 1] = Face(rank);
			}
		}

		/// <summary>
		/// Backs come in families: ranks 1-3, 4-6, 7-8, then one per rank.
		/// </summary>
		static string BackType(int rank) {
			if (rank <= 3) {
				return "threes_ranks123";
			}
			if (rank <= 6) {
				return "threes_ranks456";
			}
			if (rank <= 8) {
				return "threes_ranks78";
			}
			return "threes_rank" + rank;
		}

		static FaceLayout.FaceData Face(int rank) {
			string backType = BackType(rank);
			string pupil = "threes_pupil" + rank;
			// Bigger cards carry their face a little higher.
			float faceY = Mathf.Min(rank, 9) * 2f;
			FaceLayout.FaceData data = new FaceLayout.FaceData();
			data.backType = backType;
			data.backNormal = backType;
			data.backDead = backType + "_dead";
			data.pupilNormal = pupil;
			data.pupilBlink = pupil + "_blink";
			data.pupilDead = pupil + "_dead";
			data.pupilGold = pupil + "_gold";
			data.back = Part(backType, 0f, 0f);
			data.face = Part("ani_rank" + rank + "_idle0001", 0f, faceY);
			data.num = Part("threes_num" + Threes.GetValue(rank), 0f, 38f);
			data.pupilL = Part(pupil, -14f, faceY + 6f);
			data.pupilR = Part(pupil, 14f, faceY + 6f);
			data.items = new FaceLayout.LayoutData[] { Part("threes_item" + rank, 0f, -34f) };
			data.idle = Part(null, 0f, faceY);
			data.dead = Part(null, 0f, faceY);
			data.nextH = Part(null, 0f, faceY);
			data.nextV = Part(null, 0f, faceY);
			data.noise = Part(null, 0f, faceY);
			data.smile = Part(null, 0f, faceY);
			return data;
		}

		static FaceLayout.LayoutData Part(string sprite, float x, float y) {
			FaceLayout.LayoutData part = new FaceLayout.LayoutData();
			part.exists = true;
			part.sprite = sprite;
			part.position = new Vector3(x, y, 0f);
			return part;
		}
	}
}
