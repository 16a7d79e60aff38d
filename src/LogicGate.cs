/*
 * Toggles flowState between 0 and 1, and both calls flip it. Any other value becomes 1 on Activate
 * and 0 on Deactivate.
 */
using UnityEngine;

public class LogicGate : Trap
{
    public int flowState;

    public override void Activate()
    {
        if (flowState == 1)
        {
            flowState = 0;
        }
        else
        {
            flowState = 1;
        }
    }

    public override void Deactivate()
    {
        if (flowState == 0)
        {
            flowState = 1;
        }
        else
        {
            flowState = 0;
        }
    }
}
