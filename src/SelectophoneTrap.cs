/*
 * Activates a JukeboxSelectophone when the trap fires. If none is assigned, it uses one found on
 * this object or its children.
 */
using UnityEngine;

public class SelectophoneTrap : Trap {
    [Tooltip("Leave blank to auto-fill with attached/childed Selectophone")]
    public SolriVia.JukeboxSelectophone selectophone;

	void Start () {
        if(!selectophone) {
            // GetComponentInChildren also searches this object itself.
            selectophone = GetComponentInChildren<SolriVia.JukeboxSelectophone>();
        }
	}

    public override void Activate() {
        base.Activate();
        if(selectophone) {
            selectophone.Activate();
        }
        else {
            // With no selectophone, the base activation still runs, and only a warning is logged.
            Debug.LogWarning("SelectophoneTrap has no assigned selectophone to activate.", this);
        }
    }
}
