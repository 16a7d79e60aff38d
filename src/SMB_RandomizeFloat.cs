/*
 * On state entry, sets floatParam to a random value from 0 to maxValue, with both ends included.
 */
using UnityEngine;

public class SMB_RandomizeFloat : StateMachineBehaviour {
	public string floatParam;
	public float maxValue;
	
	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex){
		animator.SetFloat(floatParam, Random.Range(0, maxValue));
	}
}
