/*
 * Marker component: BuoyancyV2 only lifts bodies inside trigger colliders that carry it.
 */
using UnityEngine;

public class BuoyancyZone : MonoBehaviour 
{
	
}
