// Stand-in for the Melee Weapon Trail asset's MeleeWeaponTrail: whether the trail emits is kept, nothing is drawn.
using UnityEngine;

/// <summary>The swoosh trail behind a swung weapon.</summary>
public class MeleeWeaponTrail : MonoBehaviour
{
	/// <summary>Whether the trail is being laid down.</summary>
	public bool Emit { get; set; }
}
