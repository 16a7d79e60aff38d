using SolriVia;
using UnityEngine;

/// <summary>Used by the footsteps code to create footprints that fade out after a while</summary>
public class Footprint : SuperBehaviour {

	[Range(0.1f,10f)]
	public float lifetime = 5f;

	void Start ()
	{
		Destroy(transform.gameObject, lifetime);
	}
	
	void Update ()
	{
		// Lerps toward clear by deltaTime/lifetime each frame, so the fade slows as it nears zero;
		// the object is destroyed at lifetime whatever is left.
		mat.SetColor("_Tint", Color.Lerp(mat.GetColor("_Tint"), Color.clear, Time.deltaTime/lifetime));
	}
}
