/// <summary>
/// Lists the build variants; DEFAULT, declared first, is the value an unset field holds.
/// </summary>
public enum BuildVariant {
	DEFAULT, PIRATE, Tumblr
}
