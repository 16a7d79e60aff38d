using System.Collections.Generic;
using UnityEngine;

public class DisableAllEnemiesTrap : Trap
{
    public override void Activate()
    {
        base.Activate();
        // Copies the enemy list first, since deactivating an enemy may change EnemyScript.enemies
        // during the loop.
        List<WEntity> entitiesToHighlight = new List<WEntity>();
        entitiesToHighlight.AddRange(EnemyScript.enemies);
        foreach (WEntity tHighlight in entitiesToHighlight) 
            tHighlight.gameObject.SetActive(false);
        entitiesToHighlight.Clear();
    }
}
