/*
 * A weapon that moves among four states: lying as a pickup, or held by the player, an enemy or a
 * denizen. Each Init method sets the owner, rigidbody, colliders, point of interest and layer for
 * its state, then calls EndAttack so nothing is left swinging. Animation events call StartAttack
 * and EndAttack to enable the box collider and trail. OnCollisionEnter then branches by state and
 * the layer hit to deal damage, spawn effects and add wear. EndAttack shatters the weapon once
 * wear reaches maxWear. Wear lives in a WeaponMemento, which lets ReconstructWeapon rebuild a
 * weapon from its prefab by name.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Serialization;
using SolriVia;

public class NewWeapon : UIDCollectable
{
	/// <summary>
	/// Values are serialized as numbers, and no member has the value 5, since Axe is set to 6.
	/// </summary>
	public enum Styles
	{
		Sword = 0,
		Longarm,
		Hammer,
		Mace,
		Rapier,
		Axe = 6,
	}
	public enum Holster
	{
		swordHip = 0,
		axeHip,
		hammerBack,
		axeBack
	}

	/// <summary>
	/// Holds weapons in the pickup state. InitPickup adds to it, while the Init*Equip methods,
	/// Shatter and OnDisable remove from it.
	/// </summary>
	public static List<NewWeapon> allWeaponPickups = new List<NewWeapon>();

	enum States
	{
		pickup = 10,
		playerEquipped = 20,
		enemyEquipped = 30,
		denizenEquipped = 40
	}
	/// <summary>
	/// Starts at 0, which matches no member, so Awake treats a freshly created weapon as a pickup.
	/// </summary>
	States state;

	public Styles style;
	public Holster holster;
	public DamageTypes damageType;
	[FormerlySerializedAs("cleanIcon")]
	public Sprite icon;

	public GameObject brokenWeaponPrefab;

	[Tooltip("On = initial pickup state will freeze it's position, allowing it to be stuck into objects without falling out. Disabled from the first time it's picked up.")]
	public bool stuck;
	/// <summary>
	/// With unbreakable set, Wear still runs once per attack and refreshes the texture, but wear
	/// never rises.
	/// </summary>
	public bool debugThis, disableCol, unbreakable;

	public Trap onBreakTrap;

	Material shellGlow;
	MeleeWeaponTrail trail;
	PointOfInterest poi;
	Color glowColour;

	public Transform offHandLoc;

	#region Properties
	[Header("Stats")]
	[Range(1, 100)]
	public int maxWear = 50;
	/// <summary>
	/// Stored in the memento, so the value carries through GetMemento and ReconstructWeapon.
	/// </summary>
	public int wear
	{
		get { return myMemento.wear; }
		set { myMemento.wear = value; }
	}

	/// <summary>
	/// For example, wear 25 with maxWear 50 gives 0.5.
	/// </summary>
	public float wearFraction { get { return (float)wear / (float)maxWear; } }

	[Range(1, 200)]
	public int attackDamage = 10;
	[Range(0, 100)]
	public int startingWear = 0;

	[Range(0.1f, 5f)]
	public float speedMultiplier = 1;

	[Range(0.01f, 1f)]
	public float hitPauseTime = 0.15f;
	#endregion

	public bool twoHanded, knocksBack;

	[Tooltip("This is for SPECIAL cases where the weapon is not allowed to be rotated.")]
	[ReadOnly]
	public bool noRotation;

	/// <summary>
	/// Created in Awake with the object's current name, which may carry a clone suffix that
	/// SanitizeWeaponName later strips.
	/// </summary>
	WeaponMemento myMemento;
	WEntity owner;
	bool isAttacking, wornThisAttack, landedHit, friendlyFire;

	void Awake()
	{
		if (debugThis)
			Debug.Log(name + " Awake called.");

		myMemento = new WeaponMemento();
		myMemento.name = this.name;
		// Must follow the memento's creation, because the wear setter writes into it.
		wear = startingWear;

		// A missing ShellGlow child only logs a warning. shellGlow then stays null, and attacks
		// glow nothing.
		try {
			shellGlow = transform.FindChild("ShellGlow").GetComponent<Renderer>().material;
			glowColour = shellGlow.GetColor("_TintColor");
			shellGlow.SetColor("_TintColor", Color.clear);
		} catch {
			Debug.LogWarning("Weapon " + name + " does not have a ShellGlow.");
		}

		// Overwrites any Inspector value, leaving null when the child is missing.
		offHandLoc = transform.FindChild("Locator-HandPoint");

		trail = GetComponentInChildren<MeleeWeaponTrail>();
		// The trail stays off until StartAttack.
		trail.Emit = false;

		poi = GetComponent<PointOfInterest>();

		if( (this.state != States.enemyEquipped)
		 && (this.state != States.denizenEquipped) )
		{
			// Player just discovered this weapon, or is loading scene and it's
			// in pickup state.
			InitPickup();
		}
	}

	void OnDisable()
	{
		allWeaponPickups.Remove(this);
	}

	IEnumerator AttackGlow()
	{
		// Ramps the glow in at 10 per second while attacking. Once the attack ends it fades from
		// full over about 0.2 seconds, even if the ramp-in was cut short.
		float glowTicker = 0f;

		while(isAttacking)
		{
			glowTicker += Time.deltaTime * 10f;

			shellGlow.SetColor("_TintColor", Color.clear.LerpTo(glowColour, glowTicker));
			yield return null;
		}

		glowTicker = 1f;

		while (glowTicker > 0f)
		{
			glowTicker -= Time.deltaTime * 5f;

			shellGlow.SetColor("_TintColor", Color.clear.LerpTo(glowColour, glowTicker));
			yield return null;
		}
	}

	#region State Change functions
	public void InitPlayerEquip()
	{
		NewWeapon.allWeaponPickups.Remove(this);

		// Records the uid in the save, so this pickup is not recreated on a later load.
		this.Collect();

		this.state = States.playerEquipped;
		this.owner = Player.instance;

		rb.useGravity = false;
		Freeze();
		poi.enabled = false;
		// The box collider stays off until StartAttack turns it on.
		boxCol.enabled = false;
		sphereCol.enabled = false;
		gameObject.layer = (int)WardenLayers.Player;

		// Make sure the weapon is not enabled and leaking effects!
		EndAttack();
	}

	/// <summary>
	/// boxCol is not touched here; the EndAttack call at the end turns it off.
	/// </summary>
	public void InitEnemyEquip(Transform parent, WEntity enemy, bool _friendlyFire)
	{
		NewWeapon.allWeaponPickups.Remove(this);
		this.state = States.enemyEquipped;
		this.owner = enemy;
		this.friendlyFire = _friendlyFire;

		rb.useGravity = false;
		Freeze();
		transform.SetParent(parent);
		transform.localPosition = Vector3.zero;

		// With noRotation set, the weapon keeps its own local rotation under the new parent.
		if(!noRotation) transform.localRotation = Quaternion.identity;

		poi.enabled = false;
		sphereCol.enabled = false;
		gameObject.layer = (int)WardenLayers.EnemyWeapon;

		EndAttack();
	}

	public void InitDenizenEquip(Transform parent, WEntity denizen)
	{
		NewWeapon.allWeaponPickups.Remove(this);
		this.state = States.denizenEquipped;
		this.owner = denizen;

		rb.useGravity = false;
		Freeze();
		transform.SetParent(parent);
		transform.localPosition = Vector3.zero;

		if (!noRotation) transform.localRotation = Quaternion.identity;

		poi.enabled = false;
		boxCol.enabled = false;
		sphereCol.enabled = false;
		// Denizen weapons share the player's layer, unlike enemy weapons.
		gameObject.layer = (int)WardenLayers.Player;

		EndAttack();
	}

	public void InitPickup(bool randomForce = false)
	{
		NewWeapon.allWeaponPickups.Add(this);
		this.state = States.pickup;
		this.owner = null;

		if(poi) poi.enabled = true;

		// stuck only applies once: it is cleared here, so any later drop falls normally.
		if(stuck)
		{
			rb.useGravity = false;
			Freeze();
			stuck = false;
		}
		else
		{
			transform.parent = null;
			rb.useGravity = true;
			Unfreeze();
			if (randomForce)
			{
				rb.AddForce(Random.insideUnitSphere * 150f);
				rb.AddTorque(Random.insideUnitSphere * 150f);
			}
			else
			{
				// A small upward push, in place of the random scatter.
				rb.AddForce(Vector3.up);
			}
		}

		boxCol.enabled = true;
		sphereCol.enabled = true;

		// disableCol picks the WeaponCollide layer instead of Collectible.
		if (!disableCol)
			gameObject.layer = (int)WardenLayers.Collectible;
		else
			gameObject.layer = (int)WardenLayers.WeaponCollide;
	}
	#endregion

	#region Animation Events
	/// <summary>
	/// Animation events that show or hide the renderer.
	/// </summary>
	public void Show() { ren.enabled = true; }
	public void Hide() { ren.enabled = false; }

	public void Draw()
	{
		sound.Play("Draw");
	}

	public void Sheathe()
	{
		sound.Play("Sheathe");
	}
	#endregion

	#region Rigidbody functions
	void Freeze()
	{
		rb.isKinematic = true;
		rb.constraints = RigidbodyConstraints.FreezeAll;
	}

	void Unfreeze()
	{
		rb.isKinematic = false;
		rb.constraints = RigidbodyConstraints.None;
	}
	#endregion

	public void StartAttack()
	{
		// Turns on the trail, the attack flag and the hit collider together.
		trail.Emit = isAttacking = boxCol.enabled = true;
		// Clears the per-attack flags and makes the body non-kinematic for the swing. The
		// FreezeAll constraints from Freeze still hold it in place.
		landedHit = wornThisAttack = rb.isKinematic = false;
		rb.WakeUp();
		sound.Play("Swing");
		if (shellGlow)
			StartCoroutine(AttackGlow());
	}

	public void EndAttack()
	{
		// Guards the case where boxCol is null when an Init method calls this.
		if (boxCol == null)
			return;

		trail.Emit = isAttacking = boxCol.enabled = false;
		rb.isKinematic = true;

		// Shattering is checked only when a swing ends. For example, with maxWear 50, wear 0 and
		// one enemy hit per swing, it breaks after the 25th such swing.
		if (wear >= maxWear)
		{
			Shatter();
			CheevoManager.IncrementStat(eStats.weaponsShattered);
		}
	}

	void Wear(int damage)
	{
		// Wear is applied at most once per swing, whatever the number of hits.
		if (wornThisAttack) return;

		if(!unbreakable)
			wear += damage;

		SetTextureWear();

		wornThisAttack = true;
	}

	public void Shatter()
	{
		WardenBehaviour.uGUI.guiSounds.Play("WeaponBreak");

		if (onBreakTrap != null)
		{
			onBreakTrap.Activate();
		}

		// Potential spawns on break
		if (brokenWeaponPrefab)
		{
			Instantiate(
				brokenWeaponPrefab,
				transform.position,
				transform.rotation
			);
		}

		allWeaponPickups.Remove(this);
		// Destroy takes effect at the end of the frame, so the state check and the player call
		// below still run.
		Destroy(gameObject);

		if (this.state == States.playerEquipped)
			Player.instance.WeaponShattered(this);
	}

	public void SetTextureWear()
	{
		// Gives the shader the same ratio as wearFraction.
		mat.SetFloat("_DRange", (float)wear / (float)maxWear);
	}

	void OnCollisionEnter(Collision other)
	{
		if (debugThis)
			Debug.Log(name + " OnCollisionEnter called in " + state + " state");
	
		// Weapons with no owner do nothing here, and neither do hits on the owner itself.
		if (!owner)
			return;

		if (owner && (other.gameObject == owner.gameObject))
			return;

		#region Player owned
		if (this.state == States.playerEquipped)
		{
			switch(other.gameObject.layer)
			{
				case (int)WardenLayers.Enemy:
					if (debugThis)
						Debug.Log(name + " hit an enemy");

					// Direction runs from the weapon to the contact point. On a landed hit, both
					// sides pause and the screen shakes.
					if (SendHurt(other.transform, attackDamage, damageType, other.contacts[0].point - pos, true))
					{
						SendAnimPause(owner.transform, hitPauseTime);
						SendAnimPause(other.transform, hitPauseTime);
						SparklerManager.Emit("HitFlash", other.contacts[0].point);

						WardenBehaviour.uGUI.guiSounds.Play("SuccessfulHit");
                        Wear(2);

						CamRig.Shake(0.1f, 1f);
						landedHit = true;
					}

					break;

				case (int)WardenLayers.LevelStatic:
					if (debugThis)
						Debug.Log(name + " hit level geom");
					
					SparklerManager.Emit("HitSpark", other.contacts[0].point, other.contacts[0].normal);
	                sound.Play("HitWall");

					break;

				case (int)WardenLayers.EnemyBlock:
					if (debugThis)
						Debug.Log(name + " hit enemy blocking");
					
					// If the weapon is luckily and awesomely swinging up at the time
					// of the collision, we should totes ignore the clank. Should
					// in theory reward you for coup-de-grace with block parry...
					if (!landedHit)
					{
						// If the blocking enemy still takes the hit, the player flinches and the
						// swing ends. Otherwise a contact normal more than 0.5 away from straight
						// up gives a clang flinch. For example, a horizontal normal is about 1.41
						// away and clangs, while an upward normal is 0 away and does not.
						if (SendHurt(other.transform, attackDamage, damageType, other.contacts[0].point - pos, true))
						{
							SparklerManager.Emit("HitSpark", other.contacts[0].point, -other.contacts[0].normal);

							sound.Play("HitWall");

							Player.instance.FlinchInit(Player.instance.pos - other.transform.position);
							EndAttack();
							Wear(1);
						}
						else if(Vector3.Distance(other.contacts[0].normal, Vector3.up) > 0.5f)
						{
							sound.Play("HitWall");

							Player.instance.InactiveInit(
								"animTrigger?", "ClangFlinch",
								"idleTime?", 1,
								"endTargeting?", false
							);

							Wear(1);
						}
					}

					break;
			}

			// Checked after the layer switch, so a breakable is hurt whatever its layer.
			if ("Entities/Breakable" == other.gameObject.tag)
			{
				if (debugThis)
					Debug.Log(name + " hit a breakable");
			
				if( SendHurt(other.transform, attackDamage, damageType, other.contacts[0].point - pos, true) )
				{
					Wear(1);
					landedHit = true;
				}
			}
		}
		#endregion

		#region Enemy owned
		else if (this.state == States.enemyEquipped)
		{
			// Enemy chars SHOULD be able to hit each other, just for domino effect purposes.
			if (friendlyFire == false && other.gameObject.layer == (int)WardenLayers.Enemy)
			{
				if (this.SameNameAsOwner(other.transform.name))
				{
					// Sometimes don't want to damage the ally type npc that swings their weapon
					// around while engaged in friendly combat with another, so don't do anything
					return;
				}
			}

			if(other.gameObject == Player.instance.gameObject)
				CamRig.Shake(0.1f, 1f);

			// Direction is measured from the owner's position, not the weapon's.
			if (SendHurt(other.transform, attackDamage, damageType, other.contacts[0].point - owner.pos, false))
			{
				SparklerManager.Emit("HitFlash", other.contacts[0].point);

				if (knocksBack)
					SendKnockback(other.transform, other.transform.position - owner.pos);
			}
		}
		#endregion

		#region Denizen Equipped
		else if (this.state == States.denizenEquipped)
		{
			switch (other.gameObject.layer)
			{
				case (int)WardenLayers.Enemy:

					SparklerManager.Emit("HitFlash", other.contacts[0].point);
					// Denizen hits ignore whether the hurt landed, and add no wear.
					SendHurt(other.transform, attackDamage, damageType, other.contacts[0].point - pos, false);

					break;

				case (int)WardenLayers.LevelStatic:

					SparklerManager.Emit("HitSpark", other.contacts[0].point, other.contacts[0].normal);
					sound.Play("HitWall");

					break;

				case (int)WardenLayers.EnemyBlock:

					SparklerManager.Emit("HitSpark", other.contacts[0].point, -other.contacts[0].normal);
					sound.Play("HitWall");
					EndAttack();

					break;
			}

			if ("Entities/Breakable" == other.gameObject.tag)
			{
				SendHurt(other.transform, attackDamage, damageType, other.contacts[0].point - pos, false);
			}
		}
		#endregion

		#region Collectable state
		else if (this.state == States.pickup)
		{
			if(other.gameObject.layer == (int)WardenLayers.LevelStatic)
				SparklerManager.Emit("HitSpark", other.contacts[0].point, -other.contacts[0].normal);

			// In the pickup state, the sound plays on any collision, while the spark only shows on
			// level geometry.
			sound.Play("HitWall");
		}
		#endregion
	}

	public void SmashEvent()
	{
		Debug.LogError("NewWeapon.SmashEvent is obsolete and flagged for deletion, tell Morgan if you see this.");
		SparklerManager.Emit("MudSmash-Big", transform.position + transform.forward * 1.7f);
		CamRig.Shake(0.6f, 0.2f);

		Collider[] cols = Physics.OverlapSphere(transform.position, 3f);

		foreach(Collider col in cols)
		{
			if (col.gameObject == owner.gameObject)
				continue;

			SendHurt(col.transform, attackDamage, damageType, col.transform.position - owner.pos, false);
			SendKnockback(col.transform, col.transform.position - owner.pos);
		}
	}

	public WeaponMemento GetMemento()
	{
		return myMemento;
	}

	public static NewWeapon ReconstructWeapon(WeaponMemento memento)
	{
		// Returns null when no prefab matches the sanitized name. Awake runs during Instantiate
		// and sets startingWear, which the memento's wear then overwrites.
		NewWeapon prefab = WeaponPrefabs.list.GetWeapon(SanitizeWeaponName(memento.name));

		if (prefab)
		{
			NewWeapon nw = Instantiate(prefab, Vector3.zero, Quaternion.identity) as NewWeapon;

			if (nw)
			{
				nw.wear = memento.wear;
				return nw;
			}
		}

		return null;
	}

	public static string SanitizeWeaponName(string name)
	{
		// Keeps the text before the first "(", trimmed; for example "Rapier (1)" becomes "Rapier".
		return name.Split('(')[0].Trim();
	}

	[ContextMenu("Random Rotation")]
	protected void RandomRotation()
	{
		transform.rotation = Random.rotation;
	}

	bool SameNameAsOwner(string other)
	{
		// Compares only the first 11 characters; a shorter name is compared whole.
		return string.CompareOrdinal(owner.name, 0, other, 0, 11) == 0;
	}
}

/// <summary>
/// The serializable part of a weapon, a name and a wear count, enough for ReconstructWeapon to
/// rebuild it.
/// </summary>
[System.Serializable]
public class WeaponMemento
{
	public string name;
	public int wear;
}
