using UnityEngine;

/// <summary>
/// One colour per ThreesColor in each palette, rows in PaletteType order.
/// </summary>
public static class PaletteColors {
	static readonly Color[][] colors = new Color[][] {
		// Normal
		new Color[] {
			Rgb(92, 190, 242),		// COLOR_ONE
			Rgb(242, 96, 122),		// COLOR_TWO
			Rgb(196, 222, 220),		// COLOR_BOARD
			Rgb(255, 255, 255),		// TEXT_LIGHT
			Rgb(96, 96, 104),		// TEXT_DARK
			Rgb(242, 150, 60),		// TEXT_SCORE
			Rgb(250, 250, 246),		// COLOR_BG
			Rgb(255, 190, 40),		// COLOR_HIGHCARD
			Rgb(230, 180, 60),		// COLOR_GOLD
			Rgb(120, 220, 160),		// COLOR_HIGHLIGHT
			Rgb(92, 190, 242),		// TILE_1
			Rgb(242, 96, 122),		// TILE_2
			Rgb(255, 190, 40),		// TILE_8
			Rgb(24, 24, 28),		// BLACK
		},
		// Night
		new Color[] {
			Rgb(52, 120, 170),
			Rgb(170, 60, 86),
			Rgb(40, 48, 64),
			Rgb(230, 232, 240),
			Rgb(150, 156, 176),
			Rgb(200, 130, 60),
			Rgb(20, 24, 34),
			Rgb(220, 170, 50),
			Rgb(200, 160, 60),
			Rgb(80, 170, 130),
			Rgb(52, 120, 170),
			Rgb(170, 60, 86),
			Rgb(220, 170, 50),
			Rgb(8, 8, 12),
		},
		// Red
		new Color[] {
			Rgb(250, 140, 140),
			Rgb(200, 30, 40),
			Rgb(120, 20, 24),
			Rgb(255, 235, 235),
			Rgb(90, 10, 14),
			Rgb(255, 200, 200),
			Rgb(150, 16, 22),
			Rgb(255, 220, 220),
			Rgb(255, 200, 120),
			Rgb(255, 120, 120),
			Rgb(250, 140, 140),
			Rgb(200, 30, 40),
			Rgb(255, 220, 220),
			Rgb(60, 0, 4),
		},
	};
	
	public static Color GetColor(ThreesColor color) {
		return colors[(int)PaletteSwapper.GetCurrentPalette()][(int)color];
	}
	
	static Color Rgb(int r, int g, int b) {
		return new Color(r / 255f, g / 255f, b / 255f, 1f);
	}
}
