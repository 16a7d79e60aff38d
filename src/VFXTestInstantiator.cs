/*
 * On left click, raycasts from the main camera through the mouse up to 10000 units and spawns
 * effect at the hit point.
 */
using UnityEngine;

public class VFXTestInstantiator : MonoBehaviour 
{
	public GameObject effect;

	Ray ray;
	RaycastHit hit;

	void Update() 
	{
		if(Input.GetMouseButtonDown(0))
		{
			// Camera.main requires a camera tagged MainCamera in the scene.
			ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		
			if(Physics.Raycast(ray, out hit, 10000))
			{
				Instantiate(effect,hit.point, Quaternion.identity);
			}
		}

	}
}
