/// <summary>
/// The HUD's boss health bar: it follows the targeted boss until deactivated.
/// </summary>
public static class BossHealthBar
{
	internal static WEntity boss;

	public static void Target(WEntity newBoss)
	{
		boss = newBoss;
	}

	public static void Deactivate()
	{
		boss = null;
	}
}
