/*
 * At each ticked callback, calls the method named by message on the animator's game object through
 * SendMessage. With onUpdate ticked, the call happens every frame.
 */
using UnityEngine;

public class SMB_SendMessage : StateMachineBehaviour {
    public string message;

    public bool onEnter, onUpdate, onExit, onSubEnter, onSubExit;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex){
        if(onEnter)
	    animator.SendMessage(message);
	}

	/// <summary>
	/// By default SendMessage requires a receiver, so Unity logs an error when no component has a
	/// matching method.
	/// </summary>
	public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex){
        if(onUpdate)
	    animator.SendMessage(message);
	}

	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex){
        if(onExit)
	    animator.SendMessage(message);
	}

    public override void OnStateMachineEnter(Animator animator, int stateMachinePathHash){
        if(onSubEnter)
	    animator.SendMessage(message);
	}

    public override void OnStateMachineExit(Animator animator, int stateMachinePathHash){
        if(onSubExit)
	    animator.SendMessage(message);
	}
}
