/// <summary>
/// The HUD's mote (currency) counter: shown while show is set, as at a shop or a use trigger that asks for it.
/// </summary>
public static class MoteDisplay
{
	public static bool show;
}
