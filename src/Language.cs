/// <summary>
/// Lists fourteen languages; English is first and so the default value.
/// </summary>
public enum Language
{
	English,
	Arabic,
	BrazilianPortuguese,
	ChineseSimplified,
	ChineseTraditional,
	Dutch,
	French,
	German,
	Italian,
	Japanese,
	Korean,
	Russian,
	Spanish,
	Swedish
}
