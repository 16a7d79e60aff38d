/*
 * Activates its traps when a matching collider enters and deactivates them when it leaves.
 * trapsOnExit get the reverse. Events in the first second after a level loads are ignored.
 */
using UnityEngine;

[AddComponentMenu("Warden/Trigger/Trigger Zone")]
public class TriggerZone : TrapTrigger {
    [Tooltip("Ignore the above layer and activate on any collision")]
    public bool triggerableByAnything = false;
    [Tooltip("This operate as opposites to the regular traps - they activate when the zone is left, and deactivate when it's entered")]
    public Trap[] trapsOnExit = new Trap[0];
    [Tooltip("Destroy self after activating")]
    public bool oneTime = false;
    public bool debugThis;

    [Tooltip("Layer 9 = player layer")]
    public int triggerableLayer = (int)WardenLayers.Player;

    void Reset() {
        gameObject.layer = 24;
    }

    void OnTriggerEnter(Collider other) {
        // Skips colliders that overlap at load time, so they do not fire traps on the first
        // frames.
        if (Time.timeSinceLevelLoad < 1f) return;

        // triggerableByAnything overrides the layer check. Otherwise the layer must equal
        // triggerableLayer exactly.
        if (triggerableByAnything || other.gameObject.layer == triggerableLayer) {
            ActivateTraps();
            foreach (Trap t in trapsOnExit) {
                if (t != null)
                    t.Deactivate();
            }

            // Destroys only this component, not the game object, after the first qualifying enter
            // or exit.
            if (oneTime)
                Destroy(this);
        }
    }

    void OnTriggerExit(Collider other) {
        if (Time.timeSinceLevelLoad < 1f) return;

        if (triggerableByAnything || other.gameObject.layer == triggerableLayer) {
            DeactivateTraps();
            foreach (Trap t in trapsOnExit) {
                if (t != null)
                    t.Activate();
            }

            if (oneTime)
                Destroy(this);
        }
    }
}
