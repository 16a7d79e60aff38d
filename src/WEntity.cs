using System.Collections.Generic;
using UnityEngine;
using SolriVia;

/// <summary>
/// An entity that targets and can be targeted: the player, enemies, bosses and the targets of the forms' powers.
/// </summary>
public abstract class WEntity : WardenBehaviour
{
	#region Fields
	/// <summary>What this entity has locked on to.</summary>
	public WEntity target;

	public bool targetable = true;
	public bool vulnerable = true;

	/// <summary>The lists of entities this one may target, one list a kind.</summary>
	public List<List<WEntity>> potentialTargets = new List<List<WEntity>>();

	/// <summary>Scratch hit for navigation queries.</summary>
	protected NavMeshHit navHit;

	WardenBehaviour cachedHead;
	PointOfInterest cachedPoi;
	CharacterController cachedCc;
	#endregion

	#region Parts
	/// <summary>The head: the WHeadHeight in this entity's hierarchy, where it looks and is looked at.</summary>
	public WardenBehaviour head
	{
		get { return cachedHead ? cachedHead : (cachedHead = GetComponentInChildren<WHeadHeight>()); }
	}

	/// <summary>The point of interest in this entity's hierarchy that the player's head turns to.</summary>
	public PointOfInterest poi
	{
		get { return cachedPoi ? cachedPoi : (cachedPoi = GetComponentInChildren<PointOfInterest>()); }
	}

	protected CharacterController cc
	{
		get { return cachedCc ? cachedCc : (cachedCc = GetComponent<CharacterController>()); }
	}

	public Vector3 right
	{
		get { return transform.right; }
	}

	public Vector3 eul
	{
		get { return transform.eulerAngles; }
		set { transform.eulerAngles = value; }
	}
	#endregion

	/// <summary>Stuns the target (its Stun method, whatever its access).</summary>
	protected void SendStun(Transform target)
	{
		target.gameObject.SendMessage("Stun", SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>Makes another sound manager this entity's own.</summary>
	protected void ManuallySetSoapboxManager(SoapboxManager manager)
	{
		sound = manager;
	}

	/// <summary>The angle from a to b in degrees, signed by its turn about the axis.</summary>
	public static float AngleSignedDeg(Vector3 a, Vector3 b, Vector3 axis)
	{
		float angle = Vector3.Angle(a, b);
		return Vector3.Dot(Vector3.Cross(a, b), axis) < 0f ? -angle : angle;
	}
}
