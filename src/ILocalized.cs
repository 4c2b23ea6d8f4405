/// <summary>
/// Declares a single Refresh method that every implementer must provide.
/// </summary>
public interface ILocalized
{
	void Refresh();
}
