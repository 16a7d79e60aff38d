/*
 * Activates FlowingTraps when myGate's flowState is 1 and NotFlowingTraps when it is 0. Other
 * values activate neither list. Its own flowState is not changed on Activate; Deactivate still
 * flips it.
 */
using UnityEngine;

public class LogicGateComparison : LogicGate
{


    public LogicGate myGate;
    public Trap[] FlowingTraps;
    public Trap[] NotFlowingTraps;

    public override void Activate()
    {
        if (myGate.flowState == 1)
        {
            foreach (Trap t in FlowingTraps)
            {
                t.Activate();
            }
        }
        else if (myGate.flowState == 0)
        {

            foreach (Trap t in NotFlowingTraps)
            {
                t.Activate();
            }
        }
    }
}
