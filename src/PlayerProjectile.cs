using UnityEngine;

/// <summary>
/// The sling's shot or the gust a form fires at its target: it flies at its speed to the point it was aimed at and
/// bursts there, stunning what it finds.
/// </summary>
public class PlayerProjectile : SuperBehaviour
{
	public float speed = 20f;
	[Tooltip("How far from the burst things are stunned")]
	public float burstRadius = 1f;

	Vector3 target;
	bool flying;

	/// <summary>Sets off towards the point.</summary>
	public void Init(Vector3 target)
	{
		this.target = target;
		flying = true;
		transform.SetParent(null);
	}

	void Update()
	{
		if (!flying)
			return;
		pos = Vector3.MoveTowards(pos, target, speed * Time.deltaTime);
		if (pos == target)
			Burst();
	}

	/// <summary>Bursts where it is: what is there is stunned, and the shot is gone.</summary>
	public void Burst()
	{
		flying = false;
		SolriVia.SparklerManager.Emit("HitFlash", pos);
		foreach (Collider hit in Physics.OverlapSphere(pos, burstRadius))
			hit.gameObject.SendMessage("Stun", SendMessageOptions.DontRequireReceiver);
		Destroy(gameObject);
	}
}
