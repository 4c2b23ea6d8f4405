/// <summary>
/// Keys for fourteen named colors covering tiles, text, board and background.
/// </summary>
public enum ThreesColor
{
	COLOR_ONE,
	COLOR_TWO,
	COLOR_BOARD,
	TEXT_LIGHT,
	TEXT_DARK,
	TEXT_SCORE,
	COLOR_BG,
	COLOR_HIGHCARD,
	COLOR_GOLD,
	COLOR_HIGHLIGHT,
	TILE_1,
	TILE_2,
	TILE_8,
	BLACK,
}
