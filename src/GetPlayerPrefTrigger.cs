/*
 * On start, compares the PlayerPrefs integer prefName (0 when unset) with triggerValue and fires
 * this trigger's traps on a match, or prefOffTraps otherwise.
 */
using UnityEngine;

public class GetPlayerPrefTrigger : TrapTrigger {
    public Trap[] prefOffTraps;
    public string prefName;
    public int triggerValue = 1;

    void Start () {
        if (PlayerPrefs.GetInt (prefName, 0) == triggerValue) {
            ActivateTraps ();
        } else {
            if (prefOffTraps.Length > 0) {
                foreach (Trap t in prefOffTraps) {
                    t.Activate ();
                }
            }
        }
    }
}
