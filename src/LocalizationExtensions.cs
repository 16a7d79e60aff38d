/// <summary>
/// Adds a string extension that forwards to LocalizedDictionary.Localize.
/// </summary>
public static class LocalizationExtensions
{
	public static string Localize( this string name )
	{
		return LocalizedDictionary.Localize(name);
	}
}
