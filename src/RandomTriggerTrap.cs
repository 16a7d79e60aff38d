/*
 * Fires exactly one trap, picked uniformly from traps, on each activation.
 */
using UnityEngine;

public class RandomTriggerTrap : Trap {

	[Tooltip("Only one of these traps will fire.")]
	public Trap[] traps;


	int randomResult;

	public override void Activate ()
	{
		base.Activate ();
		// The integer overload excludes the max, so three traps give index 0, 1 or 2.
		randomResult = Random.Range(0, traps.Length);

		traps[randomResult].Activate();
	}
}
