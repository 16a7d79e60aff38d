/*
 * Casts a ray forward from the trap when activated and fires its traps on a hit, or on a miss when
 * activateOnRayFail is set.
 */
using UnityEngine;

public class RayCheckTrap : Trap {

	[Tooltip("The distance the ray will check.")]
	[Range(0,100)]
	public float rayDistance;
	[Tooltip("Flips the traps to only activate if the ray fails")]
	public bool activateOnRayFail;
	[Tooltip("The traps that will fire if the ray succeeds")]
	public Trap[] traps;
	public bool debugThis;

	public override void Activate ()
	{
		base.Activate ();
		// Uses Unity's default raycast layers and does not report a collider the ray starts
		// inside.
		if( Physics.Raycast(pos, transform.forward, rayDistance)){
			if(debugThis){
				Debug.Log("Ray trap has hit something.");
			}
			if(!activateOnRayFail){
				foreach (Trap t in traps) {
					t.Activate();
				}
			}
		}else{
			if(debugThis){
				Debug.Log("Ray trap has hit nothing.");
			}
			if(activateOnRayFail){
				foreach (Trap t in traps) {
					t.Activate();
				}
			}
		}
	}
}
