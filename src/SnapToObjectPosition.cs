/*
 * Copies a target's position every frame, either follow or the player instance, and can also copy
 * follow's rotation.
 */
using UnityEngine;

public class SnapToObjectPosition : MonoBehaviour 
{
	public Transform follow;
	public bool snapToPlayerInstance;
	public bool snapRotation;

	void Update () 
	{
		if (snapToPlayerInstance)
			transform.position = Player.instance.transform.position;
		else
			transform.position = follow.position;
		
		// Rotation always comes from follow, even when position snaps to the player, so follow
		// must be set when snapRotation is on.
		if (snapRotation)
			transform.rotation = follow.rotation;

	}
}
