/*
 * Clears the named trigger at each ticked point in the life of a state or sub-state machine. This
 * stops a trigger that was set early, or left over, from firing a later transition.
 */
using UnityEngine;

// This script resets an animation trigger at a given time
public class SMB_ResetTrigger : StateMachineBehaviour {
	public string trigger;
    public bool onEnter, onUpdate, onExit, onSubEnter, onSubExit;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex){
        if(onEnter)
	    animator.ResetTrigger(trigger);
	}

    /// <summary>
    /// With onUpdate ticked, the trigger is cleared every frame, so no transition can consume it
    /// while this state runs.
    /// </summary>
    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex){
        if(onUpdate)
	    animator.ResetTrigger(trigger);
	}
	
	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex){
        if(onExit)
	    animator.ResetTrigger(trigger);
	}


    public override void OnStateMachineEnter(Animator animator, int stateMachinePathHash){
        if(onSubEnter)
	    animator.ResetTrigger(trigger);
	}

    public override void OnStateMachineExit(Animator animator, int stateMachinePathHash){
        if(onSubExit)
	    animator.ResetTrigger(trigger);
	}
}
