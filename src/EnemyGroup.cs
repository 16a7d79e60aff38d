using UnityEngine;

/// <summary>
/// Enemies under one parent: when one of them finds a target, the others who have none are alerted to it.
/// </summary>
public class EnemyGroup : MonoBehaviour
{
	public void Alert(WEntity target)
	{
		foreach (EnemyScript enemy in GetComponentsInChildren<EnemyScript>())
			if (!enemy.target)
				enemy.TargetFound(target, false);
	}
}
