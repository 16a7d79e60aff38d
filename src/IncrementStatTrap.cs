/*
 * When activated, runs the base trap activation and then increments the chosen stat through
 * CheevoManager.
 */
using UnityEngine;
using SolriVia;

public class IncrementStatTrap : Trap
{
    public eStats stat;

    public override void Activate()
    {
        base.Activate();
        CheevoManager.IncrementStat(stat);
    }
}
