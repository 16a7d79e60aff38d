/*
 * Drives an Animator from trap events, either by firing trigger parameters or by playing states by
 * name, on this object's animator, a chosen one, or the player's.
 */
using UnityEngine;

[AddComponentMenu("Warden/Trap/Mecanim Trap")] 
public class MecanimTrap : Trap {

	[Tooltip("These are triggers within the animator to trigger ON or OFF depending.")]
	public string activateName;
	[Tooltip("These are triggers within the animator to trigger ON or OFF depending.")]
	public string deactivateName;
	[Tooltip("Off = Will set triggers of the above names, On = Will force play animations of the above names")]
	public bool forceAnim;
	[Header("Leave blank to get the anim on this object")]
	public Animator target;
	public bool animatePlayerInstance;

	void Awake(){
		// An unassigned target falls back to the base trap's anim.
		if(!target){
			target = anim;
		}
	}


	public override void Activate ()
	{
		// Fetched again on every call, so the player's Animator replaces whatever target held
		// before.
		if(animatePlayerInstance){
			target = Player.instance.GetComponent<Animator>();
		}
		
		// Skips the call while the Animator reports it is not initialized.
		if(!target.isInitialized){
			return;
		}

		if(forceAnim){
			target.Play(activateName);
		}else{
			target.SetTrigger(activateName);
		}
	}

	public override void Deactivate ()
	{
		if(animatePlayerInstance){
			target = Player.instance.GetComponent<Animator>();
		}

		if(!target.isInitialized){
			return;
		}
		
		if(forceAnim){
			target.Play(deactivateName);
		}else{
			target.SetTrigger(deactivateName);
		}
	}
}
