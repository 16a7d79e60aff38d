/*
 * Switches two groups of GameObjects in opposite directions: activation turns objectsOn on and
 * objectsOff off, and deactivation does the reverse, or repeats the activation when onlyActivate
 * is set.
 */
using UnityEngine;

[AddComponentMenu("Warden/Trap/Set Objects Active")] 
public class SetObjectsActiveTrap : Trap {

	/// <summary>
	/// Keeps values saved under the old field name objects.
	/// </summary>
	[UnityEngine.Serialization.FormerlySerializedAs("objects")]
	public GameObject[] objectsOn;
	public GameObject[] objectsOff;
	[Tooltip("If ticked trap will behave as if it was activated even when deactivated, rather than reversing its activated actions.")]
	public bool onlyActivate;
	public bool debugThis;

	/// <summary>
	/// When set, objectsOn is driven the other way round, and a warning is logged for each object
	/// handled.
	/// </summary>
	[Tooltip("(Obsolete, use objectsOff instead) Tick this to flip states so objects are deactivated when triggered and activated when detriggered.")]
	[ReadOnly]
	public bool deactivateOnTrigger = false;


	public override void Activate ()
	{
		// objectsOn is applied before objectsOff, so an object listed in both ends inactive after
		// Activate and active after Deactivate.
		foreach (GameObject g in objectsOn) {
			if(deactivateOnTrigger){
				Debug.LogWarning("SetObjectsActiveTrap's deactivateOnTrigger is deprecated. Please use the objectsOff list instead.", this);
				g.SetActive(false);
				if(debugThis){
					Debug.Log(this.name + " Off5 " + g.activeSelf);
				}
			}else{
				g.SetActive(true);
				if(debugThis){
					Debug.Log(this.name + " On1 " + g.activeSelf);
				}
			}
		}
		foreach (GameObject g in objectsOff) {
			g.SetActive(false);
			if(debugThis){
				Debug.Log(this.name + " Off2 " + g.activeSelf);
			}
		}
	}

	public override void Deactivate ()
	{
		if(!onlyActivate){
			foreach (GameObject g in objectsOn) {
				if(deactivateOnTrigger){
					Debug.LogWarning("SetObjectsActiveTrap's deactivateOnTrigger is deprecated. Please use the objectsOff list instead.", this);
					g.SetActive(true);
					if(debugThis){
						Debug.Log(this.name + " On6 " + g.activeSelf);
					}
				}else{
					g.SetActive(false);
					if(debugThis){
						Debug.Log(this.name + " Off3 " + g.activeSelf);
					}
				}
			}
			foreach (GameObject g in objectsOff) {
				g.SetActive(true);
				if(debugThis){
					Debug.Log(this.name + " On4 " + g.activeSelf);
				}
			}
		}else{
			Activate();
		}
	}

	/// <summary>
	/// Swaps the two arrays, so the on and off roles trade places.
	/// </summary>
	public void Editor_FlipLists(){
		GameObject[] replace = objectsOn;
		objectsOn = objectsOff;
		objectsOff = replace;
	}

}
