/*
 * On Awake, instantiates replaceWith under this object's parent at unit scale, then destroys this
 * object.
 */
using UnityEngine;

public class ReplaceAtRuntime : MonoBehaviour 
{
	public GameObject replaceWith;

	void Awake () 
	{
		GameObject temp = Instantiate(replaceWith);
		temp.transform.SetParent(transform.parent,false);
		temp.transform.localScale = Vector3.one;
		Destroy(gameObject);
	}
}
