using System.Collections;
using System.Collections.Generic;
using SolriVia;
using JetBrains.Annotations;
using UnityEngine;

/// <summary>
/// Enemy that periodically spits a mortar round at the player
/// </summary>
public class PotshotScript : EnemyScript {
	public static List<WEntity> potshots = new List<WEntity>();

    [Header("Potshot Parameters")]
	public PotshotProjectile projectilePrefab;
	bool streamPoison;

	protected override void Start () {
		if (!projectilePrefab) { Debug.LogError(name + " projectilePrefab has not been set in the inspector.", this); }
		base.Start();
		SleepInit();
	}

	/// <summary>
	/// Continually emit the poison stream from the head until streamPoison is cleared
	/// </summary>
	private IEnumerator StreamPoison() {
		streamPoison = true;
		while (streamPoison) {
			SparklerManager.Emit("SpewPoisonStream", head.pos, rot);
			// The stream re-emits every 0.1 to 0.2 seconds until StreamPoisonEnd clears the flag.
			yield return new WaitForSeconds(Random.Range(0.1f, 0.2f));
		}
	}

	protected override void Die() {
		base.Die();
		if (hitByPlayer) { CheevoManager.IncrementStat(eStats.NeedlenosesSlain); }
	}

	/// This is called in the attack animation
	[UsedImplicitlyAttribute]
	private void SpitMortar() {
		if (isDead) { return; }
		if (sound) { sound.Play("Attack"); }
		
		PotshotProjectile newMortar = Instantiate(projectilePrefab, pos, rot) as PotshotProjectile;
		// The mortar aims at the target's head as it is at the moment of spitting.
		newMortar.Init(this, target.head.pos);
	}

	/// This is called in the attack animation
	[UsedImplicitlyAttribute]
	private void StreamPoisonStart() {
		StartCoroutine(StreamPoison());
	}

	/// This is called in the attack animation
	[UsedImplicitlyAttribute]
	private void StreamPoisonEnd() {
		streamPoison = false;
	}

	#region Private functions
	protected override void AddToTypeLists() { potshots.Add(this); }

	protected override void RemoveFromTypeLists() { potshots.Remove(this); }
	#endregion
}
