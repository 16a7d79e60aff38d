/*
 * Emits a named Sparkler effect at emitPos plus a world-space offset when activated. It can
 * optionally be reactivated again and again.
 */
using UnityEngine;

public class SparklerEmitTrap : Trap {
    [Tooltip("Name of the Sparkler/Global Emitter agent to be emitted")]
    public string agentName;
    [Tooltip("How many of the agent elements should be emitted?"), Range(1, 50)]
    public int emitNum = 1;
    [Tooltip("(Optional) At which transform would you like to emit this effect? Leave blank to use this object's transform.")]
    public Transform emitPos;

    [Tooltip("Applies the rotation of this object, but prevents multiple from emitting")]
    public bool applyRot;

    [Tooltip("Applied as an offset to the emitPos")]
    public Vector3 posOffset;

    [Tooltip("After activating, will reset it's activation so it can be called again.")]
    public bool resetActivation;

    public bool debugThis;

    void Start() {
        // Falls back to this object so Activate always has a position.
        if (emitPos == null)
            emitPos = transform;
    }

    public override void Activate() {
        base.Activate();

        // With rotation applied, the overload takes base.rot instead of a count, so emitNum is not
        // used on this path.
        if (applyRot) {
            SolriVia.SparklerManager.Emit(agentName, emitPos.position + posOffset, base.rot);
        }else
            SolriVia.SparklerManager.Emit(agentName, emitPos.position + posOffset, emitNum);

        // Clearing activated after each run lets the same trap fire again.
        if (resetActivation)
            activated = false;

        if (debugThis)
            Debug.Log(name + " has activated");
    }
}
