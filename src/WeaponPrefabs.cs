/*
 * Scene-wide weapon prefab list, exposed through the static list field set in Awake.
 */
using UnityEngine;
using System.Collections.Generic;

public class WeaponPrefabs : MonoBehaviour 
{
	public static WeaponPrefabs list;
	public List<NewWeapon> weaponPrefabs;

	void Awake()
	{
		list = this;
	}

	public NewWeapon GetWeapon(string nameCrumb)
	{
		// Returns the first prefab whose name contains nameCrumb (case-sensitive), or null if none
		// match.
		return weaponPrefabs.Find(weapon => weapon.name.Contains(nameCrumb));
	}
}
