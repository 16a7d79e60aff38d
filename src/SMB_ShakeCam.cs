/*
 * Shakes the camera on state entry or exit, as ticked, using duration and intensity values that
 * the inspector keeps between 0 and 1.
 */
using UnityEngine;

public class SMB_ShakeCam : StateMachineBehaviour {
	public bool onEnter, onExit;
	[Range(0, 1)] public float duration = 0.2f;
	[Range(0, 1)] public float intensity = 0.1f;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex){
        if(onEnter)
        CamRig.Shake(this.duration, this.intensity);
	}

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex){
        if(onExit)
        CamRig.Shake(this.duration, this.intensity);
	}
}
