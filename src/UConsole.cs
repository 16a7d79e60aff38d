namespace SolriVia
{
	/// <summary>
	/// The in-game debug console. While it is open, the pause menu stays shut.
	/// </summary>
	public static class UConsole
	{
		public static bool activated;
	}
}
