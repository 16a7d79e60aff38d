/*
 * Restarts the countdown on each entry to the state. Sets triggerToSet once countdownTime seconds
 * of frame time have passed while the state stays active.
 */
using UnityEngine;

//Sets an animation trigger after a given time
public class SMB_TriggerAfterTime : StateMachineBehaviour {
	public string triggerToSet;
	public float countdownTime;
	float t;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex){
		t = countdownTime;
	}
	
	public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex){
		t -= Time.deltaTime;
		if(t <= 0)
		animator.SetTrigger(triggerToSet);
	}
}
