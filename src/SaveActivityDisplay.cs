/// <summary>
/// The HUD's saving indicator, shown each time the game is saved.
/// </summary>
public static class SaveActivityDisplay
{
	internal static int shown;

	public static void Show()
	{
		shown++;
	}
}
