/// <summary>
/// The HUD's title card naming a boss as its fight starts.
/// </summary>
public static class BossNameDisplay
{
	internal static string shownName, shownSubtitle;

	public static void Show(string name, string subtitle)
	{
		shownName = name;
		shownSubtitle = subtitle;
	}
}
