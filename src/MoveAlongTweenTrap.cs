/*
 * On activation, hands objectToMove to the SollaTo tween's MoveTo.
 */
using UnityEngine;

[AddComponentMenu("Warden/Trap/Move Along Tween Trap")] 
public class MoveAlongTweenTrap : Trap {

	public SollaTo tween;
	public GameObject objectToMove;

	public override void Activate ()
	{
		base.Activate();
		tween.MoveTo(objectToMove);
	}

}
