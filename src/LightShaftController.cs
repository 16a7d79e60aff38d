/// <summary>
/// Whether light shafts are drawn (a graphics option).
/// </summary>
public static class LightShaftController
{
	public static bool on;
}
