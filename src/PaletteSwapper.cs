using System;

/// <summary>
/// The Normal, Night and Red palettes. The sprites follow TwoDeeManager's palette name, which is
/// empty for Normal and the PaletteType name otherwise.
/// </summary>
public static class PaletteSwapper {
	public static bool firstRed;
	public static bool secondRed;
	
	public static event Action<PaletteType> PaletteSwapped;
	
	public static PaletteType GetCurrentPalette() {
		string palette = TwoDeeManager.GetCurrentPalette();
		PaletteType type;
		if (!Enum.TryParse<PaletteType>(palette, out type)) {
			return PaletteType.Normal;
		}
		return type;
	}
	
	public static void SetPalette(PaletteType palette) {
		TwoDeeManager.SetPalette(palette == PaletteType.Normal ? string.Empty : palette.ToString());
		if (PaletteSwapped != null) {
			PaletteSwapped(palette);
		}
	}
}
