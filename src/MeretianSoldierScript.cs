using System.Collections.Generic;
using SolriVia;
using JetBrains.Annotations;
using UnityEngine;

/// <summary>
/// The Meretian Soldier is a medium armored foe who may or may not be equipped with a shield
/// </summary>
public class MeretianSoldierScript : EnemyScript {
	public static List<WEntity> meretians = new List<WEntity>();

	[Header("Meretian Soldier Parameters")]

	[SerializeField]
	private Transform leftHandLoc;
	[SerializeField]
	private ShieldScript shieldPrefab;
	private bool hasTaunted;

	protected override void Start() {
		// The soapbox manager is set before base.Start so that the base setup can use it.
		ManuallySetSoapboxManager(GetComponentInChildren<SoapboxManager>());
		base.Start();

		HeadIKOn();

		// A weapon, when present, is flipped 180 degrees about Z to sit correctly in the hand.
		if (myWeapon) { myWeapon.transform.localEulerAngles = new Vector3(0, 0, 180); }

		// Make sure to drop back to the idle state if Meretian Soldier was dragged into a scene without its anim weapon having been toggled
		if (state == States.idle) { IdleInit(); }
	}

	protected override void OnEnable() {
		base.OnEnable();
		// The shield is instantiated on every enable, so disabling and re-enabling the soldier
		// creates a fresh shield each time.
		SetupWeaponType();
	}

	private void SetupWeaponType() {
		// Get the weapon's type (1-handed (1) or 2-handed (2)
		if (myWeapon && myWeapon.twoHanded && !myWeapon.name.Contains("Giant")) { anim.SetInteger("Archetype", 2); }	// 2 Handed
		else { anim.SetInteger("Archetype", 1); }																				// 1 Handed

		if (shieldPrefab) {
			shield = Instantiate(shieldPrefab.gameObject).GetComponent<ShieldScript>();
			shield.Init(this, leftHandLoc);
		}
	}

	protected override void Update() {
		// TarAngle is set before base.Update so the state logic runs with this frame's angle.
		anim.SetFloat("TarAngle", target ? SignedRadiansToTarget() : 0);

		// Target handling
		if (isDead) { target = null; }

		// HIT IT
		base.Update();
	}

	protected override void ChaseInit() {
		// If you haven't alerted this soldier yet and player's relatively in view, taunt them!
		if (target == Player.instance && AngleToTarget() < 20f && DistanceToTarget() > visionRange / 2 && !hasTaunted) {
			if (debugThis) { Debug.Log("Meretian Taunting"); }
			InactiveInit("Taunt", 2f);
			hasTaunted = true;
		}
		else { base.ChaseInit(); }
	}

	protected override void ChaseUpdate() {
		base.ChaseUpdate();
		// base.ChaseUpdate may change the state, so the charge check only runs while still
		// chasing.
		if (state != States.chase) { return; }
		if (target && stats.mood == Moods.aggressive && AngleToTarget() < 10 && DistanceToTarget() > visionRange / 2) { Charge(); }
	}

	protected override void AttackEnd() {
		if (state != States.attack) { return; }

		// When the player is flying back from this hit, the soldier laughs instead of ending the
		// attack normally.
		if (target == Player.instance && Player.instance.state == Player.States.flyback) { InactiveInit("Laugh", false); }
		else { base.AttackEnd(); }
	}

	protected override void Stun() {
		sound.Play("Stun");
		base.Stun();
	}

	protected override void Die() {
		base.Die();
		if (hitByPlayer) { CheevoManager.IncrementStat(eStats.SwordsmenSlain); }
	}

	protected override void DropWeapon() {
		base.DropWeapon();
		if (shield) {
			shield.Drop();
			// The reference is cleared so that ShieldBash and later drops ignore the shield once
			// dropped.
			shield = null;
		}
	}

    #region Animation Events
	/// This is called from the Attack animations
	[UsedImplicitly]
	private void ShieldBash() {
		if (!shield) { return; }
		// The shield's weapon is enabled for 0.1 seconds as the hit window.
		shield.weapon.Enable(0.1f);
		if (sound) {
			sound.Play("ShieldSlam");
			sound.Play("Clang");
		}
		SparklerManager.Emit("DustPuff", shield.transform.position + Vector3.down, 20);
	}

	/// <summary>
	/// Called from the shields once its animation has been triggered with the Clang sound from the enemy wielding it
	/// </summary>
	[UsedImplicitly]
	private void Clang() {
		sound.Play("Clang");
	}
	#endregion

	#region Private functions
	protected override void AddToTypeLists() { meretians.Add(this); }

	protected override void RemoveFromTypeLists() { meretians.Remove(this); }
	#endregion
}
