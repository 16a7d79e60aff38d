/*
 * Sets Player's static jump and run locks to the inverse of canJump and canRun when activated.
 */
using UnityEngine;

public class SetPlayerLimitationsTrap : Trap {

	public bool canJump;
	public bool canRun;

	public override void Activate ()
	{
		base.Activate ();
		Player.jumpDisabled = !canJump;
		Player.runDisabled = !canRun;
	}

}
