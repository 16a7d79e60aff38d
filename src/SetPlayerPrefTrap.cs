/*
 * Writes a fixed 0 or 1 to a named player preference when fired.
 */
using UnityEngine;

public class SetPlayerPrefTrap : Trap {

	public string prefName;

	[Range(0,1)] public int triggerValue = 1;

	public override void Activate () {
		PlayerPrefs.SetInt(prefName, triggerValue);
		base.Activate ();
	}
}
