/*
 * Logs outputText with a phase prefix at each state or sub-state-machine callback whose flag is
 * ticked, to trace state flow in the console. With onUpdate ticked, it logs every frame the state
 * is active.
 */
using UnityEngine;

public class SMB_OutputDebug : StateMachineBehaviour {
    public string outputText;
    public bool onEnter, onUpdate, onExit, onSubEnter, onSubExit;
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex){
        if(onEnter)
        Debug.Log("ENTERING " + outputText);
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex){
        if(onUpdate)
        Debug.Log("UPDATING " + outputText);
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex){
        if(onExit)
        Debug.Log("EXITING " + outputText);
    }

    /// <summary>
    /// The sub-state-machine callbacks fire when a sub-state machine is entered or left, not when a
    /// single state is.
    /// </summary>
    public override void OnStateMachineEnter(Animator animator, int stateMachinePathHash){
        if(onSubEnter)
        Debug.Log("SUB ENTER " + outputText);
    }

    public override void OnStateMachineExit(Animator animator, int stateMachinePathHash){
        if(onSubExit)
        Debug.Log("SUB EXIT " + outputText);
    }
}
