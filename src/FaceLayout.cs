using UnityEngine;
using System;

/// <summary>
/// Card layouts for AnimTile: data[rank-1] for the twelve ranks from 3 to 6144. The parts are
/// drawn from the face atlas of the current palette.
/// </summary>
public class FaceLayout : VoSingleton<FaceLayout> {
	
	/// <summary>
	/// One sprite's placement on the card. A new one does not exist, so its sprite is hidden.
	/// </summary>
	[Serializable]
	public class LayoutData {
		public bool exists;
		public string sprite;
		public Vector3 position;
		public float scaleX = 1f;
		public float scaleY = 1f;
		public TwoDeeAlign alignX = TwoDeeAlign.CENTER;
		public TwoDeeAlign alignY = TwoDeeAlign.CENTER;
	}
	
	/// <summary>
	/// One rank's card: part layouts, the face layout of each animation, and texture names.
	/// backType is the texture family of the back, from "threes_ranks123" to "threes_rank12".
	/// </summary>
	[Serializable]
	public class FaceData {
		public LayoutData back = new LayoutData();
		public LayoutData face = new LayoutData();
		public LayoutData num = new LayoutData();
		public LayoutData pupilL = new LayoutData();
		public LayoutData pupilR = new LayoutData();
		public LayoutData[] items = new LayoutData[0];
		public LayoutData idle = new LayoutData();
		public LayoutData dead = new LayoutData();
		public LayoutData nextH = new LayoutData();
		public LayoutData nextV = new LayoutData();
		public LayoutData noise = new LayoutData();
		public LayoutData smile = new LayoutData();
		
		public string backType;
		public string backNormal;
		public string backDead;
		public string pupilNormal;
		public string pupilBlink;
		public string pupilDead;
		public string pupilGold;
		
		/// <summary>
		/// The eleven layouts in AnimTile.GetLayoutIndex order.
		/// </summary>
		public LayoutData[] allLayouts {
			get { return new LayoutData[] { back, face, num, pupilL, pupilR, idle, dead, nextH, nextV, noise, smile }; }
		}
	}
	
	public FaceData[] data;
	public TileShadow shadowPrefab;
	
	/// <summary>
	/// Base name of the face atlas; a palette's variant is named with the palette added.
	/// </summary>
	public string atlas;
	
	public static int GetAtlasIndex() {
		return TwoDeeSpriteInternal.GetAtlasIndex(I.atlas + TwoDeeManager.GetCurrentPalette());
	}
}
