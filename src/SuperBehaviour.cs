using UnityEngine;

/// <summary>
/// Base of most of the game's behaviours: transform shorthands and the components of this object, found when first
/// asked for.
/// </summary>
public class SuperBehaviour : MonoBehaviour
{
	#region Fields
	/// <summary>Scratch hit for raycasts.</summary>
	protected RaycastHit hit;

	Animator cachedAnim;
	Collider cachedCol;
	Rigidbody cachedRb;
	NavMeshAgent cachedNav;
	Material cachedMat;
	#endregion

	#region Transform shorthands
	public Vector3 pos
	{
		get { return transform.position; }
		set { transform.position = value; }
	}

	public Vector3 fwd
	{
		get { return transform.forward; }
		set { transform.forward = value; }
	}
	#endregion

	#region Components
	protected Animator anim
	{
		get { return cachedAnim ? cachedAnim : (cachedAnim = GetComponent<Animator>()); }
	}

	protected Collider col
	{
		get { return cachedCol ? cachedCol : (cachedCol = GetComponent<Collider>()); }
	}

	protected Rigidbody rb
	{
		get { return cachedRb ? cachedRb : (cachedRb = GetComponent<Rigidbody>()); }
	}

	protected NavMeshAgent nav
	{
		get { return cachedNav ? cachedNav : (cachedNav = GetComponent<NavMeshAgent>()); }
	}

	/// <summary>The material of this object's renderer (or its first child's), its own instance.</summary>
	protected Material mat
	{
		get
		{
			if (!cachedMat)
			{
				Renderer renderer = GetComponentInChildren<Renderer>();
				if (renderer)
					cachedMat = renderer.material;
			}
			return cachedMat;
		}
	}
	#endregion

	/// <summary>The vector with its height dropped: a direction or position on the ground plane.</summary>
	public static Vector3 Flatten(Vector3 v)
	{
		return new Vector3(v.x, 0f, v.z);
	}
}
