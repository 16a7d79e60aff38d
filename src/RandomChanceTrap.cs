/*
 * Rolls once per activation and fires all of onChanceTraps when the roll succeeds.
 */
using UnityEngine;

public class RandomChanceTrap : Trap {

	[Tooltip("The percentage chance that the trap will fire.")]
	[Range(0,100)]
	public float chance;
	[Tooltip("The traps that will fire if the chance is lucky.")]
	public Trap[] onChanceTraps;

	float randomResult;

	public override void Activate ()
	{
		base.Activate ();
		randomResult = Random.Range(0f, 100f);

		// Random.Range(0f, 100f) can return either end, so a chance of 100 always fires and a
		// chance of 25 fires about one time in four.
		if( randomResult <=  chance){
			foreach (Trap t in onChanceTraps) {
				t.Activate();
			}
		}
	}
}
