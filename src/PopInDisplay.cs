/// <summary>
/// The HUD's pop-in notices: a lore log found, an objective added or completed. Each pop-in is kept as the last shown.
/// </summary>
public static class PopInDisplay
{
	internal static string lastShown;

	public static void ShowLore()
	{
		lastShown = "Lore";
	}

	public static void ShowObj()
	{
		lastShown = "Objective";
	}

	public static void ShowObjComplete()
	{
		lastShown = "ObjectiveComplete";
	}
}
