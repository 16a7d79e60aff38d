/*
 * When it starts, it spawns one prefab picked at random from droppables at its own pose, then
 * destroys itself.
 */
using UnityEngine;

public class DroppableBundle : MonoBehaviour {

	public GameObject[] droppables;
	
	void Start () {
        Instantiate(droppables[Random.Range(0, droppables.Length)], transform.position, transform.rotation);
        Destroy(gameObject);
	}

}
