using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An enemy's health bar: its Image fills to the enemy's health while health bars are shown (a gameplay option).
/// </summary>
public class HealthBar : MonoBehaviour
{
	public static bool showHealthBars = true;

	EnemyScript enemy;

	public void Init(EnemyScript enemy)
	{
		this.enemy = enemy;
	}

	void Update()
	{
		Image bar = GetComponent<Image>();
		if (!enemy || !bar)
			return;
		bar.enabled = showHealthBars && !enemy.isDead;
		bar.fillAmount = enemy.stats.hpFraction;
	}
}
