using UnityEngine;

/// <summary>
/// A Trap that will move all Enemies and Denizens to their next waypoint
/// </summary>
[AddComponentMenu("Warden/Trap/Enemy Proceed Trap")]
public class EnemyProceedTrap : Trap {

	public EnemyScript[] enemies;

    public Denizen[] denizens;

	private void Start() {
		// Empty inspector arrays fall back to children, which is evaluated once at Start.
		if (enemies.Length < 1) { enemies = GetComponentsInChildren<EnemyScript>(); }
		if (denizens.Length < 1) { denizens = GetComponentsInChildren<Denizen>(); }
	}

	/// <summary>
	/// Tell all the Enemies and Deinzens it's okay to move to their next waypoint
	/// </summary>
	public override void Activate() {
		base.Activate();

		foreach (EnemyScript e in enemies) {
			// Dead enemies are skipped, but every denizen is advanced.
			if (!e.isDead) e.AdvanceWaypoint();
		}

		foreach (Denizen d in denizens) {
			d.AdvanceWaypoint();
		}
	}
}
