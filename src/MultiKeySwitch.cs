/*
 * Counts activations like keys, fires its traps once the count reaches activateState, and reverses
 * them when the count drops back below.
 */
using UnityEngine;

public class MultiKeySwitch : Trap { 

	public int currentState; 
	public int activateState;
	public Trap[] traps;
	public bool deactivateInstead;
	public bool oneTime;
	public bool debugThis;
	bool activatedOnce;

	public override void Activate ()
	{
		currentState ++;

		if(debugThis){Debug.Log(name + " activated, currentState is now " + currentState, this);}

		// Every activation at or above the threshold fires the traps again unless oneTime is set.
		if( currentState >= activateState){

			if(!activatedOnce){
				foreach (Trap t in traps) {
					if(deactivateInstead){
						t.Deactivate();	
					}else{
						t.Activate();
					}

				}
				if(oneTime){
					activatedOnce = true;
				}
			}
		}
	}

	public override void Deactivate ()
	{
		currentState --;
		if(debugThis){Debug.Log(name + " deactivated, currentState is now " + currentState, this);}

		// Reverses only when the count falls from activateState to one below, e.g. 3 to 2; oneTime
		// does not block this.
		if( currentState == activateState-1){
			foreach (Trap t in traps) {
				if(deactivateInstead){
					t.Activate();	
				}else{
					t.Deactivate();
				}
			}
		}
	}

}
