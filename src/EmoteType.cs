/// <summary>
/// Names four emote kinds; GREETINGS is first, so it is the default.
/// </summary>
public enum EmoteType
{
	GREETINGS,
	IDLE,
	INTEREST,
	NOPE,
}
