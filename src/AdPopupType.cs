/// <summary>
/// Lists the kinds of ad popup, with NULL as the first member.
/// </summary>
public enum AdPopupType
{
	NULL,
	FREE_GAME,
	NO_SPONSOR,
	NO_ONLINE,
	NO_PLAYS,
	FAKE_AD,
}
