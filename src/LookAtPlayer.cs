/*
 * Turns this object every frame to face the player's head.
 */
using UnityEngine;

public class LookAtPlayer : MonoBehaviour
{
	void Update ()
	{
		if (Player.instance)
			transform.LookAt(Player.instance.head.pos);
	}
}
