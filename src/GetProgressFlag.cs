/*
 * Reads a saved progress flag and fires one of two trap lists depending on its value. It can check
 * on scene start and, for objects that persist across scenes, again on each level load.
 */
using UnityEngine;

public class GetProgressFlag : Trap {

	public eProgressFlags flagToCheck;

	public Trap[] trapsOnFlagged,
				  trapsOnUnflagged;

    public bool checkOnStart;
    [Tooltip("Check this if the behaviour is on an object that persists between scenes and you want it to re-check the flag at every level load.")]
    public bool persistent;

	void Start() {
		if (checkOnStart) Activate();
	}

    void OnLevelWasLoaded()
    {
        // Re-checking on level load needs both persistent and checkOnStart.
        if (persistent && checkOnStart)
        {
            Activate();
        }
    }

	public override void Activate() {
		if (CheckFlag(flagToCheck)) {
			TriggerFlagged();
		} else {
            TriggerUnflagged();
		}
	}
	
	void TriggerFlagged() {
		foreach(Trap trap in trapsOnFlagged) trap.Activate();
	}

	void TriggerUnflagged() {
		foreach(Trap trap in trapsOnUnflagged) trap.Activate();
	}

	public static bool CheckFlag(eProgressFlags flag) {
		// A flag that has never been set counts as false, because a missing key fails the first
		// test before the indexer is reached.
		return SaveSystem.state.progressFlags.ContainsKey((int)flag) && SaveSystem.state.progressFlags[(int)flag];
	}
}
