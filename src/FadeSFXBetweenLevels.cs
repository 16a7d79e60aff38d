/// <summary>
/// Fades the level's sound effects out as the player leaves the level.
/// </summary>
public static class FadeSFXBetweenLevels
{
	internal static bool fadingOut;

	public static void LevelEnd()
	{
		fadingOut = true;
	}
}
