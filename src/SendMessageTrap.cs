/*
 * On activation, calls the method named functionName on every script on sendTarget through Unity's
 * SendMessage.
 */
using UnityEngine;

public class SendMessageTrap : Trap {

	[HeaderAttribute("USE WITH EXTREME CARE")]
	public GameObject sendTarget;
	public string functionName;
	public bool debugThis;

	public override void Activate ()
	{
		base.Activate ();
		if(debugThis || debugAllTraps){
			Debug.Log(name + " has sent a message to " + sendTarget.name, this);
		}
		sendTarget.SendMessage(functionName);
	}
}
