/*
 * Each test builds a level through the Engine harness and checks how the player's weapons behave.
 * Objects are created inside Engine.Build, frames are advanced with Engine.Run or RunFor, and
 * inputs are pressed through Rewired.HostInput. Animation events are sent by name with
 * SendMessage, such as PickupWeaponCallback, WeaponToHand, EnableWeapon and AttackEnd. Place and
 * Soldier clone the scene's weapon prefabs, so a player's pickups and an enemy's heat lists share
 * the same three weapons. SwingThrough moves a hand onto a target and steps two frames so physics
 * registers what the weapon touches.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using SolriVia;

/// <summary>The player's three weapon slots, swings that wear and shatter, wielding enemies, the pickup marker.</summary>
public class WeaponTests : LevelPlayTest
{
	/// <summary>
	/// xUnit makes a new instance for every test, so this clears the static stats and the pickup
	/// list each time; without it, counts such as WeaponsEquipped and pickups left over from an
	/// earlier test would carry into later asserts.
	/// </summary>
	public WeaponTests()
	{
		CheevoManager.stats.Clear();
		NewWeapon.allWeaponPickups.Clear();
	}

	[Fact]
	public void PickupsFillThreeSlotsThenSwapOutTheActiveWeapon()
	{
		Player player = EnterLevel();
		// The spare is a second clone of prefab 0, so it becomes a distinct weapon with its own
		// icon.
		NewWeapon sword = Place(0, new Vector3(4f, 0.5f, 0f));
		NewWeapon axe = Place(1, new Vector3(0f, 0.5f, 3f));
		NewWeapon hammer = Place(2, new Vector3(4f, 0.5f, 4f));
		NewWeapon spare = Place(0, new Vector3(4f, 0.5f, 6f));
		EquipToPlayerTrap gift = null;
		// The trap is made inside Build and captured through the lambda, and it is only activated
		// after a frame has run.
		Engine.Build(() => (gift = Make<EquipToPlayerTrap>("GiveSword")).weapon = sword);
		Engine.Run(1);

		// The trap hands over the sword. Walking to the axe and pressing Use only starts the
		// pickup animation, so the player is inactive and the axe is still unparented.
		gift.Activate();
		WalkTo(3f);
		Press("Use");

		Assert.Equal(Player.States.inactive, player.state);
		Assert.True(player.GetComponent<Animator>().IsTriggerSet("PickupWeapon"));
		Assert.Null(axe.transform.parent);

		// The animation's events are sent by hand; after PickupWeaponCallback the axe is taken,
		// and the hammer is then taken directly.
		player.SendMessage("PickupWeaponCallback");
		player.SendMessage("StandInit");
		player.PickupWeapon(hammer, true);
		Engine.Run(1);

		// The slots fill in pickup order. Only the last weapon is in hand, while the other two
		// hang at the sword hip, since no holster was set on them.
		Assert.Same(hammer, player.activeWeapon);
		Assert.Equal(player.locators.rHand, hammer.transform.parent);
		Assert.Equal(player.locators.swordHip, sword.transform.parent);
		Assert.Equal(player.locators.swordHip, axe.transform.parent);
		Assert.Equal((int)WardenLayers.Player, axe.gameObject.layer);
		Assert.DoesNotContain(axe, NewWeapon.allWeaponPickups);
		Assert.Equal(new[] { sword.icon, axe.icon, hammer.icon }, IconSprites());
		// Magnify marks the active slot, which here is slot 2, the hammer's.
		Assert.True(Icon(2).anim.GetBool("Magnify"));
		Assert.False(Icon(0).anim.GetBool("Magnify"));
		Assert.Equal(3, CheevoManager.stats[eStats.WeaponsEquipped]);
		Assert.Equal(3, CheevoManager.stats[eStats.WeaponsHaveBeenEquipped]);

		// Weapon2 selects the axe's slot and WeaponToHand draws it, so the spare replaces the axe
		// in slot 1 and no other.
		Rewired.HostInput.Press("Weapon2");
		Engine.Run(1);
		player.SendMessage("WeaponToHand");
		player.PickupWeapon(spare, true);
		Engine.Run(1);

		// The displaced axe becomes a pickup again: it is unparented, on the Collectible layer,
		// back in the list, and has a non-kinematic body.
		Assert.Same(spare, player.activeWeapon);
		Assert.Equal(new[] { sword.icon, spare.icon, hammer.icon }, IconSprites());
		Assert.Null(axe.transform.parent);
		Assert.Equal((int)WardenLayers.Collectible, axe.gameObject.layer);
		Assert.Contains(axe, NewWeapon.allWeaponPickups);
		Assert.False(axe.GetComponent<Rigidbody>().isKinematic);
		Assert.Equal(3, CheevoManager.stats[eStats.WeaponsEquipped]);
		Assert.Equal(1, CheevoManager.stats[eStats.WeaponsHaveBeenEquipped]);

		// Collecting kept the sword's uid: the same sword in its place, as after a reload, is gone at once.
		NewWeapon again = Place(0, new Vector3(4f, 0.5f, 0f));
		Engine.Run(1);
		// Unity's overloaded == reports a destroyed object as null. Assert.Null checks the plain
		// reference, so destruction is tested this way instead.
		Assert.True(again == null);
	}

	[Fact]
	public void DpadDrawsTheSlotsWeaponAndSheathesItOnASecondPress()
	{
		Player player = EnterLevel();
		NewWeapon sword = Place(0, new Vector3(2f, 0.5f, 0f));
		// Setting the axe's holster to axeHip shows that each weapon is sheathed at its own
		// locator.
		NewWeapon axe = Place(1, new Vector3(2f, 0.5f, 2f), w => w.holster = NewWeapon.Holster.axeHip);
		Engine.Run(1);
		player.PickupWeapon(sword, true);
		player.PickupWeapon(axe, true);
		Animator anim = player.GetComponent<Animator>();
		Transform glow = GameObject.Find("HUD/GameGUI/Weapons/Glow").transform;

		// Weapon1 selects the sword's slot while the axe is in hand. The glow turns to 270 degrees
		// for slot one, but the axe stays active until WeaponToHand fires.
		Rewired.HostInput.Press("Weapon1");
		Engine.Run(1);

		Assert.Equal(Player.States.inactive, player.state);
		Assert.True(anim.IsTriggerSet("Draw"));
		Assert.Equal(270f, glow.localEulerAngles.z, 3);
		Assert.Same(axe, player.activeWeapon);

		player.SendMessage("WeaponToHand");
		// Running for 2.1 seconds lets the draw finish, so the player is standing again.
		Engine.RunFor(2.1f);

		Assert.Equal(Player.States.standing, player.state);
		Assert.Same(sword, player.activeWeapon);
		Assert.Equal(player.locators.rHand, sword.transform.parent);
		Assert.Equal(player.locators.axeHip, axe.transform.parent);
		Assert.True(Icon(0).anim.GetBool("Magnify"));
		Assert.False(Icon(1).anim.GetBool("Magnify"));

		// A second press on the slot already in hand sheathes it. The Holster integer tells the
		// animator which locator to use, here swordHip.
		Rewired.HostInput.Press("Weapon1");
		Engine.Run(1);
		player.SendMessage("WeaponToSheathe");
		Engine.Run(1);

		Assert.True(anim.IsTriggerSet("Sheathe"));
		Assert.Equal((int)NewWeapon.Holster.swordHip, anim.GetInteger("Holster"));
		Assert.Equal(player.locators.swordHip, sword.transform.parent);
		Assert.False(Icon(0).anim.GetBool("Magnify"));

		// The third slot is empty: its press turns the glow but draws nothing.
		Engine.RunFor(2.1f);
		Rewired.HostInput.Press("Weapon3");
		Engine.Run(1);

		// Slot three turns the glow to 90 degrees. Its clear icon marks the slot as empty, so
		// nothing is drawn.
		Assert.Equal(90f, glow.localEulerAngles.z, 3);
		Assert.Equal(Player.States.standing, player.state);
		Assert.Equal(Color.clear, Icon(2).icon.color);
	}

	[Fact]
	public void SwingWearsOnceByWhatItHitsAndTintsTheIcon()
	{
		Player player = EnterLevel();
		// With maxWear 3, wear fractions come out in thirds.
		NewWeapon sword = Place(0, new Vector3(2f, 0.5f, 0f), w => w.maxWear = 3);
		MeretianSoldierScript soldier = Soldier(new Vector3(0f, 0f, 3f));
		DestructibleProp crate = null;
		Engine.Build(() =>
		{
			// The crate is made breakable by its tag and given 50 hp, and the wall's EnemyBlock
			// layer makes it something that blocks a swing.
			crate = global::Make.Object(null, "Crate", typeof(BoxCollider), typeof(DestructibleProp)).GetComponent<DestructibleProp>();
			crate.tag = "Entities/Breakable";
			crate.hp = 50;
			crate.transform.position = new Vector3(3f, 0.5f, 3f);
			GameObject wall = global::Make.Object(null, "ShieldWall", typeof(BoxCollider));
			wall.layer = (int)WardenLayers.EnemyBlock;
			wall.transform.position = new Vector3(-3f, 1f, 3f);
		});
		Engine.Run(1);
		player.PickupWeapon(sword, true);
		Animator anim = player.GetComponent<Animator>();

		// One hit window sweeps through both the soldier and the crate.
		Swing(player);
		SwingThrough(player.locators.rHand, soldier.transform.position + Vector3.up);
		SwingThrough(player.locators.rHand, crate.transform.position + new Vector3(-0.5f, 0f, 0f));

		Assert.Equal(Player.States.attacking, player.state);
		// Each target loses attackDamage from its starting hp, and the swing leaves wear at 2 of
		// 3.
		Assert.Equal(25 - sword.attackDamage, soldier.stats.hp);
		Assert.Equal(50 - sword.attackDamage, crate.hp);
		Assert.Equal(2, sword.wear);
		// While the hit lands, animator speed is 0, and it returns to 1 within 0.2 seconds.
		Assert.Equal(0f, anim.speed);
		Engine.RunFor(0.2f);
		Assert.Equal(1f, anim.speed);
		// The wear mask tint is wear over maxWear along clear to red: here 2/3. Pulse stays off
		// below the maximum.
		Assert.Equal(Color.clear.LerpTo(Color.red, 2f / 3f), Icon(0).wearMask.color);
		Assert.False(Icon(0).anim.GetBool("Pulse"));

		// AttackEnd closes the first swing, and the hand goes back to the origin before the second
		// swing.
		player.SendMessage("AttackEnd");
		player.locators.rHand.localPosition = Vector3.zero;
		Engine.Run(1);
		Swing(player);
		SwingThrough(player.locators.rHand, new Vector3(-2.3f, 1f, 3f));

		// Striking the EnemyBlock wall takes wear to 3, its maximum. The player flinches with
		// ClangFlinch and drops out of attacking, and the icon pulses, yet the sword is still in
		// hand.
		Assert.Equal(3, sword.wear);
		Assert.Equal(Player.States.inactive, player.state);
		Assert.True(anim.IsTriggerSet("ClangFlinch"));
		Assert.True(Icon(0).anim.GetBool("Pulse"));
		Assert.Same(sword, player.activeWeapon);
	}

	[Fact]
	public void WornOutWeaponShattersWhenItsSwingEnds()
	{
		Player player = EnterLevel();
		GameObject shards = new GameObject("SwordShards");
		GameObject door = new GameObject("SecretDoor");
		door.SetActive(false);
		SetObjectsActiveTrap onBreak = null;
		BreakWeaponTrap breaker = null;
		ClearInventoryTrap clearer = null;
		Engine.Build(() =>
		{
			onBreak = Make<SetObjectsActiveTrap>("OpenDoor");
			onBreak.objectsOn = new[] { door };
			breaker = Make<BreakWeaponTrap>("Breaker");
			clearer = Make<ClearInventoryTrap>("Clearer");
		});
		NewWeapon sword = Place(0, new Vector3(2f, 0.5f, 0f), w =>
		{
			w.maxWear = 2;
			w.brokenWeaponPrefab = shards;
			w.onBreakTrap = onBreak;
		});
		NewWeapon axe = Place(1, new Vector3(2f, 0.5f, 2f));
		NewWeapon hammer = Place(2, new Vector3(2f, 0.5f, 4f));
		MeretianSoldierScript soldier = Soldier(new Vector3(0f, 0f, 3f));
		Engine.Run(1);
		// Picking up in the order hammer, axe, sword puts them in slots 0, 1 and 2, with the sword
		// in hand.
		player.PickupWeapon(hammer, true);
		player.PickupWeapon(axe, true);
		player.PickupWeapon(sword, true);

		Swing(player);
		SwingThrough(player.locators.rHand, soldier.transform.position + Vector3.up);

		// One swing into the soldier takes wear to the maxWear of 2, but the sword only shatters
		// once the swing ends.
		Assert.Equal(2, sword.wear);
		Assert.True(sword != null);
		Assert.Same(sword, player.activeWeapon);

		// The position is read before AttackEnd, because the shards are expected to appear exactly
		// where the sword was.
		Vector3 at = sword.transform.position;
		player.SendMessage("AttackEnd");
		Engine.Run(1);

		// On breaking, the sword is destroyed and the hand is empty. The shards prefab is cloned,
		// the onBreakTrap opens the door, and weaponsShattered counts 1.
		Assert.True(sword == null);
		Assert.Null(player.activeWeapon);
		GameObject broken = GameObject.Find("SwordShards(Clone)");
		Assert.NotNull(broken);
		Assert.Equal(at, broken.transform.position);
		Assert.True(door.activeSelf);
		Assert.Equal(1, CheevoManager.stats[eStats.weaponsShattered]);
		// The sword's slot 2 is blanked, while the hammer and axe keep their sprites in slots 0
		// and 1.
		Assert.Equal(Color.clear, Icon(2).icon.color);
		Assert.Equal(new[] { hammer.icon, axe.icon }, new[] { Icon(0).icon.sprite, Icon(1).icon.sprite });

		// A level's traps: one shatters the weapon in hand however worn, the other empties the slots.
		Rewired.HostInput.Press("Weapon2");
		Engine.Run(1);
		player.SendMessage("WeaponToHand");
		// The axe has no wear yet, but the breaker trap still shatters it.
		breaker.Activate();
		Engine.Run(1);

		Assert.True(axe == null);
		Assert.Null(player.activeWeapon);

		clearer.Activate();
		Engine.Run(1);

		// Clearing the inventory destroys the hammer too and blanks slot 0.
		Assert.True(hammer == null);
		Assert.Equal(Color.clear, Icon(0).icon.color);
	}

	[Fact]
	public void EnemyWieldsFromTheHeatListAndDropsItOnDeath()
	{
		Player player = EnterLevel();
		// Raising this flag changes which heat list the soldier arms from; the assert below
		// expects an Axe.
		SaveSystem.state.progressFlags[(int)eProgressFlags.Boss_01_Defeated] = true;
		GameObject mote = new GameObject("Mote");
		MeretianSoldierScript soldier = Soldier(new Vector3(0f, 0f, 3f), enemy =>
		{
			enemy.stats.weaponScaleMultiplier = 2f;
			enemy.stats.friendlyFire = false;
			// dropInfo is set by field name, with chance 100 and count 2, so two motes are
			// expected on death.
			global::Make.Field(enemy, "dropInfo", new EnemyScript.DropInfo { droppables = new[] { mote }, dropCount = 2, dropChance = 100 });
		});
		MeretianSoldierScript ally = Soldier(new Vector3(4f, 0f, 3f));
		MeretianSoldierScript guard = Soldier(new Vector3(-4f, 0f, 3f), enemy =>
		{
			enemy.stats.destroyWepOnDrop = true;
			enemy.name = "Guard";
		});
		// Two frames give the soldiers time to arm themselves.
		Engine.Run(2);
		NewWeapon axe = soldier.GetComponentInChildren<NewWeapon>();
		NewWeapon guardsAxe = guard.GetComponentInChildren<NewWeapon>();

		Assert.Equal(NewWeapon.Styles.Axe, axe.style);
		// An enemy's weapon is parented to wepLoc, placed on the EnemyWeapon layer, scaled by
		// weaponScaleMultiplier (2 here), and kept out of the pickup list.
		Assert.Equal(soldier.stats.wepLoc, axe.transform.parent);
		Assert.Equal((int)WardenLayers.EnemyWeapon, axe.gameObject.layer);
		Assert.Equal(Vector3.one * 2f, axe.transform.localScale);
		Assert.DoesNotContain(axe, NewWeapon.allWeaponPickups);

		// EnableWeapon opens the soldier's hit window, and then the weapon is carried through the
		// player, the ally and the guard in turn.
		soldier.SendMessage("EnableWeapon");
		SwingThrough(soldier.stats.wepLoc, player.pos + Vector3.up);
		SwingThrough(soldier.stats.wepLoc, ally.transform.position + Vector3.up);
		SwingThrough(soldier.stats.wepLoc, guard.transform.position + Vector3.up);

		// With friendlyFire false, the player (from 60) and the guard (from 25) lose attackDamage,
		// while the ally keeps its 25.
		Assert.Equal(60f - axe.attackDamage, Player.hp);
		Assert.Equal(25, ally.stats.hp);
		Assert.Equal(25 - axe.attackDamage, guard.stats.hp);

		// Both soldiers take 100 damage, which kills them.
		soldier.Hurt(100, DamageTypes.none, Vector3.forward, true);
		guard.Hurt(100, DamageTypes.none, Vector3.forward, true);
		Engine.Run(1);

		// The dropped axe loses its parent and its scale, becomes a Collectible pickup, and is
		// marked doNotUidTrack.
		Assert.Null(axe.transform.parent);
		Assert.Equal(Vector3.one, axe.transform.localScale);
		Assert.Equal((int)WardenLayers.Collectible, axe.gameObject.layer);
		Assert.Contains(axe, NewWeapon.allWeaponPickups);
		Assert.True(axe.doNotUidTrack);
		Assert.Equal(2, Engine.LiveObjects().Count(go => go.name == "Mote(Clone)"));
		// The guard's destroyWepOnDrop destroys its axe instead of dropping it.
		Assert.True(guardsAxe == null);
	}

	[Fact]
	public void DenizensWeaponHurtsEnemiesWithoutWear()
	{
		EnterLevel();
		MeretianSoldierScript enemy = Soldier(new Vector3(0f, 0f, 3f));
		MeretianSoldierScript ally = Soldier(new Vector3(0f, 0f, 6f), s => s.stats.weaponLists.weaponsHeat1 = new NewWeapon[0]);
		NewWeapon sword = Place(0, new Vector3(2f, 0.5f, 0f));
		Engine.Run(1);

		// No code in src arms a denizen (the written Denizen is no WEntity); an ally fighting beside the player is.
		sword.InitDenizenEquip(ally.stats.wepLoc, ally);
		// StartAttack begins the swing directly, without any input or animation event.
		sword.StartAttack();
		SwingThrough(ally.stats.wepLoc, enemy.transform.position + Vector3.up);

		// In a denizen's hand the sword sits at the wielder's wepLoc on the Player layer, damages
		// the enemy, and gains no wear.
		Assert.Equal(ally.stats.wepLoc, sword.transform.parent);
		Assert.Equal((int)WardenLayers.Player, sword.gameObject.layer);
		Assert.DoesNotContain(sword, NewWeapon.allWeaponPickups);
		Assert.Equal(25 - sword.attackDamage, enemy.stats.hp);
		Assert.Equal(0, sword.wear);
	}

	[Fact]
	public void MarkerFollowsTheWeaponPickupNearestThePlayer()
	{
		Player player = EnterLevel();
		NewWeapon near = Place(0, new Vector3(2f, 0.5f, 0f));
		NewWeapon far = Place(1, new Vector3(8f, 0.5f, 0f));
		ClosestWeaponPickupFollower marker = null;
		Engine.Build(() => marker = Make<ClosestWeaponPickupFollower>("PickupMarker"));
		Engine.Run(2);

		// The marker sits on the nearest pickup, 2 units away rather than 8.
		Assert.Equal(near.pos, marker.pos);

		player.PickupWeapon(near, true);
		Engine.Run(1);

		// Once the near weapon is taken, the marker moves to the next nearest pickup.
		Assert.Equal(far.pos, marker.pos);

		player.PickupWeapon(far, true);
		Engine.Run(1);

		// With no pickups left, the marker is parked 10000 units below the level.
		Assert.Equal(Vector3.down * 10000f, marker.pos);
	}

	/// <summary>A weapon lying in the level, cloned from the scene's prefab, with its own icon.</summary>
	static NewWeapon Place(int prefab, Vector3 position, System.Action<NewWeapon> setup = null)
	{
		// Setup runs before the icon is set. Each clone gets a new Sprite object named after
		// itself, so IconSprites can tell even two clones of one prefab apart.
		NewWeapon weapon = null;
		Engine.Build(() =>
		{
			weapon = (NewWeapon)Object.Instantiate(Assets.Weapons[prefab], position, Quaternion.identity);
			if (setup != null)
				setup(weapon);
			weapon.icon = new Sprite(weapon.name + "Icon");
		});
		return weapon;
	}

	/// <summary>A Meretian soldier as a level holds it: its head, sound cues and weapon hand, and heat lists of the scene's weapons.</summary>
	static MeretianSoldierScript Soldier(Vector3 position, System.Action<MeretianSoldierScript> setup = null)
	{
		// The heat lists hold prefabs 0, 1 and 2, the same ones Place uses. Setup runs last, so it
		// can override any of these.
		MeretianSoldierScript soldier = null;
		Engine.Build(() =>
		{
			GameObject go = global::Make.Object(null, "Enemy-MeretianSoldier", typeof(Animator), typeof(NavMeshAgent), typeof(CharacterController), typeof(MeretianSoldierScript));
			go.layer = (int)WardenLayers.Enemy;
			go.transform.position = position;
			global::Make.Object(go.transform, "Head", typeof(WHeadHeight)).transform.localPosition = Vector3.up * 1.6f;
			global::Make.Object(go.transform, "Soapbox", typeof(SoapboxManager));
			soldier = go.GetComponent<MeretianSoldierScript>();
			soldier.stats.wepLoc = global::Make.Object(go.transform, "RHand").transform;
			soldier.stats.weaponLists.weaponsHeat1 = new[] { Assets.Weapons[0] };
			soldier.stats.weaponLists.weaponsHeat2 = new[] { Assets.Weapons[1] };
			soldier.stats.weaponLists.weaponsHeat3 = new[] { Assets.Weapons[2] };
			if (setup != null)
				setup(soldier);
		});
		return soldier;
	}

	/// <summary>Attack pressed with the weapon drawn, and the swing's animation event that opens its hit window.</summary>
	static void Swing(Player player)
	{
		Rewired.HostInput.Press("Attack");
		Engine.Run(1);
		// Attack only starts the swing; hits only register once the weapon is enabled.
		player.SendMessage("EnableWeapon");
	}

	/// <summary>The swing carries the weapon hand to the point, as its animation would; the physics' next step finds what the weapon now touches.</summary>
	static void SwingThrough(Transform hand, Vector3 point)
	{
		hand.position = point;
		Engine.Run(2);
	}

	static UGUIManager.WeaponsPanel.DPadIcon Icon(int slot)
	{
		// Slots run from 0 to 2, matching the Weapon1 to Weapon3 inputs.
		return UGUIManager.instance.weapons.itemIcons[slot];
	}

	static Sprite[] IconSprites()
	{
		return new[] { Icon(0).icon.sprite, Icon(1).icon.sprite, Icon(2).icon.sprite };
	}
}
