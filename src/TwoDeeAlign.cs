/// <summary>
/// Three alignment values, NEGATIVE, CENTER and POSITIVE; NEGATIVE is the default.
/// </summary>
public enum TwoDeeAlign
{
	NEGATIVE,
	CENTER,
	POSITIVE,
}
