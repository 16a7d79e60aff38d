/*
 * On state entry, sets intParameter to a random integer from 0 to maxValue minus one; for example,
 * maxValue 3 gives 0, 1 or 2.
 */
using UnityEngine;

public class SMB_RandomizeInt : StateMachineBehaviour {
	public string intParameter;
	[Tooltip("Non-inclusive as is standard, as this is an int randomizer")]
	public int maxValue;
	
	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex){
		animator.SetInteger(intParameter ,Random.Range(0, maxValue));
	}
}
