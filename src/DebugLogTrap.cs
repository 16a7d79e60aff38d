/*
 * Holds two message strings; both fields also load data saved under the earlier debugOutput field
 * name.
 */
using UnityEngine;
using UnityEngine.Serialization;


public class DebugLogTrap : Trap
{
    [FormerlySerializedAs("debugOutput")]
    public string activateMsg;
    [FormerlySerializedAs("debugOutput")]
    public string deactivateMsg;

    public override void Activate()
    {
    }

    public override void Deactivate()
    {
    }
}
