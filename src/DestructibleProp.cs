using UnityEngine;

/// <summary>
/// A prop that breaks: enough damage destroys it, leaving its broken version in its place.
/// </summary>
public class DestructibleProp : MonoBehaviour, IHurtable
{
	public int hp = 1;
	[Tooltip("Left in the prop's place when it breaks")]
	public GameObject brokenPrefab;

	public bool Hurt(int damage, DamageTypes type, Vector3 dir, bool fromPlayer = false)
	{
		if (hp <= 0 || damage <= 0)
			return false;
		hp -= Mathf.Min(damage, hp);
		if (hp <= 0)
		{
			if (brokenPrefab)
				Instantiate(brokenPrefab, transform.position, transform.rotation);
			Destroy(gameObject);
		}
		return true;
	}
}
