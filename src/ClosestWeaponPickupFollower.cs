/*
 * Each frame, while a player exists, moves this object onto the pickup in
 * NewWeapon.allWeaponPickups that is nearest the player, skipping null entries; with no live
 * pickup it parks the object 10000 units below the origin.
 */
using SolriVia;
using UnityEngine;

/// <summary>Makes a thing track to the closest NewWeapon pickup within range</summary>
public class ClosestWeaponPickupFollower : SuperBehaviour {

	float currentDistance;

	void Update ()
	{
		if (!Player.instance) return;

		currentDistance = float.MaxValue;
		foreach (NewWeapon weapon in NewWeapon.allWeaponPickups)
		{
			if (weapon == null) continue;

			float testDist = Vector3.Distance(weapon.pos, Player.instance.pos);
			if (testDist < currentDistance)
			{
				currentDistance = testDist;
				pos = weapon.pos;
			}
		}

		if (currentDistance == float.MaxValue) pos = Vector3.down * 10000f;
	}
}
