/*
 * When activated, points the boss health bar at the assigned boss, or at the enemy if no boss is
 * set. If enableBar is off, it hides the bar instead, and with neither target set nothing changes.
 */
using UnityEngine;

public class BossHealthBarTrap : Trap {
    [Tooltip ("Which boss' health will the bar display?")]
    public BaseBossScript boss;
    [Tooltip ("Alternatively you can display a regular enemy's health")]
    public EnemyScript enemy;
    [Tooltip ("Untick if you'd like this trap to disable the bar instead")]
    public bool enableBar = true;


    public override void Activate () {
        base.Activate ();
        if (this.enableBar) {
            if (this.boss)
                BossHealthBar.Target (this.boss);
            else if (this.enemy)
                BossHealthBar.Target (this.enemy);
        } else
            BossHealthBar.Deactivate ();
    }
}
