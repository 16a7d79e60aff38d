/*
 * Each room adds itself to a shared static list on Awake and finds its InCoupling and OutCoupling
 * children. ArenaManager picks rooms from this list and ArenaElevator docks against them.
 */
using UnityEngine;
using System.Collections.Generic;

public class ArenaRoom : MonoBehaviour 
{
	public static List<ArenaRoom> rooms = new List<ArenaRoom>();

	[HideInInspector]
	public Transform inCoupling;
	[HideInInspector]
	public Transform outCoupling;

	public GameObject[] easyVariations;
	public GameObject[] medVariations;
	public GameObject[] hardVariations;


	void Awake()
	{
		rooms.Add(this);

		inCoupling = transform.FindChild("InCoupling");
		outCoupling = transform.FindChild("OutCoupling");
	}

	public void Init(ArenaDifficulty difficulty)
	{

	}
}
