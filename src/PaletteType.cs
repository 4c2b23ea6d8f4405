/// <summary>
/// Three palette choices; Normal is first, so it is the default.
/// </summary>
public enum PaletteType
{
	Normal,
	Night,
	Red,
}
