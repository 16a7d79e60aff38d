using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The HUD's boss health bar: its Image shows while a boss (or an enemy) is targeted, filled to the target's health,
/// and hides when deactivated.
/// </summary>
public class BossHealthBar : MonoBehaviour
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

	void Update()
	{
		Image bar = GetComponent<Image>();
		bar.enabled = boss;
		if (boss)
			bar.fillAmount = boss is BaseBossScript ? ((BaseBossScript)boss).hpFraction : ((EnemyScript)boss).stats.hpFraction;
	}
}
