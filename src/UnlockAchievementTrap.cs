/*
 * When activated, runs the base trap activation and then unlocks the chosen achievement through
 * CheevoManager.
 */
using UnityEngine;
using SolriVia;

public class UnlockAchievementTrap : Trap
{
    public eAchievements achievement;

    public override void Activate()
    {
        base.Activate();
        CheevoManager.UnlockAchievement(achievement);
    }
}
