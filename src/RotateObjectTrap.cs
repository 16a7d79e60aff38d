/*
 * Turns a transform, or the player, toward a point, toward the player, or to another transform's
 * forward, either at once or through a per-frame coroutine.
 */
using UnityEngine;
using System.Collections;
using SolriVia;

public class RotateObjectTrap : Trap {

	[HeaderAttribute("Select one")]	
	public Transform objectToRotate;
	public bool rotatePlayerInstance;

	[HeaderAttribute("Select one")]
	public Transform toThisRotation;
	public Transform faceThisPoint;
	public bool facePlayerPosition;

	[HeaderAttribute("Extra settings")]
	public bool keepFlat = true;
	public bool instant;
	public float speed = 5;

	Vector3 newForward;


	public override void Activate ()
	{
		base.Activate ();

		if(rotatePlayerInstance){
			objectToRotate = Player.instance.transform;
		}

		// This overwrites faceThisPoint, so this activation and every later one face the player.
		if(facePlayerPosition){
			faceThisPoint = Player.instance.transform;
		}

		// A face point wins, and toThisRotation is read only when no point is set.
		if(faceThisPoint){
			newForward = (faceThisPoint.position - objectToRotate.position).normalized;
		}else{
			newForward = toThisRotation.forward;
		}

		if(keepFlat){
			newForward = newForward.Flat().normalized;
		}

		if(instant){
			objectToRotate.transform.forward = newForward;
		}else{
			StartCoroutine(Rotate());
		}
	}

	IEnumerator Rotate(){
		while(objectToRotate.forward != newForward){
			// speed is in radians per second, so 5 turns 180 degrees in about 0.63 s; Vector3 ==
			// allows a tiny tolerance, so the loop ends once the turn reaches newForward.
			objectToRotate.forward = Vector3.RotateTowards(objectToRotate.transform.forward, newForward, speed * Time.deltaTime, 0);
			yield return null;
		}
	}
	
}
