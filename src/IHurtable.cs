using UnityEngine;

/// <summary>
/// Something that takes damage. WardenBehaviour.SendHurt finds it on what was hit.
/// </summary>
public interface IHurtable
{
	/// <summary>Takes the hit; returns whether it did take damage.</summary>
	bool Hurt(int damage, DamageTypes type, Vector3 dir, bool fromPlayer = false);
}
