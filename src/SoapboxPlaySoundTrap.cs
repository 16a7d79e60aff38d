/*
 * Plays the attached SoapboxAgent when the trap activates and stops it when it deactivates, before
 * the base handling runs.
 */
using UnityEngine;

[RequireComponent(typeof(SolriVia.SoapboxAgent))]
public class SoapboxPlaySoundTrap : Trap {
    SolriVia.SoapboxAgent agent;

    void Awake() {
        agent = GetComponent<SolriVia.SoapboxAgent>();
    }

    public override void Activate() {
        agent.Play();
        base.Activate();
    }
    public override void Deactivate() {
        agent.Stop();
        base.Deactivate();
    }
}
