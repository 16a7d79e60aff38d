/*
 * On activation, deactivates the GameObject of every enemy listed in EnemyScript.enemies.
 */
using System.Collections.Generic;
using UnityEngine;

public class DisableAllEnemiesTrap : Trap
{
    public override void Activate()
    {
        base.Activate();
        // Works on a copy so the loop still runs even if deactivating an enemy changes
        // EnemyScript.enemies.
        List<WEntity> enemiesToDisable = new List<WEntity>();
        enemiesToDisable.AddRange(EnemyScript.enemies);
        foreach (WEntity enemy in enemiesToDisable) 
            enemy.gameObject.SetActive(false);
        enemiesToDisable.Clear();
    }
}
