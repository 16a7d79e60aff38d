/*
 * Drives a player through combat with scripted HostInput and asserts states, animator triggers,
 * health, time scale and targets. Helpers build target statues and flower platforms inside
 * Engine.Build. Where the game relies on animation events, the tests send the event message by
 * hand, such as WeaponToHand, StandInit or a fire callback, so the order of press, frames run and
 * message sent matters. Health checks rest on a full health of 60: the regeneration test refills
 * 35 to 40.
 */
using System.IO;
using UnityEngine;
using Rewired;
using SolriVia;
using Xunit;

/// <summary>
/// Lock-on, dodging, the melee combo, the forms' powers, switching forms, and taking damage, dying
/// and voiding out.
/// </summary>
public class PlayerCombatTests : PlayerTest
{
	/// <summary>A lit training statue that can be fought, as the tutorial holds it.</summary>
	static TrainingStatue Statue(Vector3 position, int hp)
	{
		TrainingStatue statue = null;
		Engine.Build(() =>
		{
			// Built on the enemy layer with a head marker 1.5 up. stats.hp is the damage it can
			// take, so 1 makes a single point kill it.
			GameObject go = global::Make.Object(null, "TrainingStatue", typeof(TrainingStatue), typeof(Animator), typeof(NavMeshObstacle), typeof(SoapboxManager), typeof(BoxCollider));
			go.layer = (int)WardenLayers.Enemy;
			go.transform.position = position;
			global::Make.Object(go.transform, "Unlit");
			global::Make.Object(go.transform, "Lit");
			global::Make.Object(go.transform, "Head", typeof(WHeadHeight)).transform.localPosition = Vector3.up * 1.5f;
			statue = go.GetComponent<TrainingStatue>();
			statue.startLit = true;
			statue.combatable = true;
			statue.stats.hp = hp;
		});
		return statue;
	}

	/// <summary>Switches form with the button and waits until the new form's object has taken over and stands.</summary>
	static Player SwitchForm(string button)
	{
		Player old = Player.instance;
		HostInput.Press(button);
		// The new form is a new object, so a change in Player.instance marks the switch; StandInit
		// is then sent as the animation would send it.
		Assert.True(RunUntil(() => Player.instance != old, 3f));
		Player.instance.SendMessage("StandInit");
		Engine.Run(1);
		return Player.instance;
	}

	/// <summary>Draws the first weapon as the Weapon1 button does, the clip's event putting it in the hand.</summary>
	static NewWeapon Draw(Player player)
	{
		HostInput.Press("Weapon1");
		Engine.Run(2);
		// WeaponToHand stands in for the draw clip's event; two seconds then let the draw finish.
		player.SendMessage("WeaponToHand");
		Engine.RunFor(2f);
		Assert.Equal(Player.States.standing, player.state);
		Assert.Same(player.locators.rHand, player.activeWeapon.transform.parent);
		return player.activeWeapon;
	}

	/// <summary>A flower platform grown by Medeira's channel: stem joints along a path, the flower and its collision, the bulb.</summary>
	static FlowerPlatform Flower(Vector3 position)
	{
		FlowerPlatform flower = null;
		Engine.Build(() =>
		{
			GameObject go = global::Make.Object(null, "FlowerPlatform", typeof(FlowerPlatform), typeof(SoapboxManager));
			go.transform.position = position;
			flower = go.GetComponent<FlowerPlatform>();
			global::Make.Object(go.transform, "Head", typeof(WHeadHeight)).transform.localPosition = Vector3.up * 1.5f;
			flower.stemParent = global::Make.Object(go.transform, "Stem");
			for (int i = 0; i < 4; i++)
				global::Make.Object(flower.stemParent.transform, "Joint" + i);
			flower.flower = global::Make.Object(go.transform, "Flower").transform;
			flower.flowerCollision = global::Make.Object(go.transform, "FlowerCollision", typeof(BoxCollider)).GetComponent<BoxCollider>();
			Transform path = global::Make.Object(go.transform, "Path", typeof(SollaTo)).transform;
			global::Make.Object(path, "Root");
			// The path runs from Root to a Tip 4 units up, with four stem joints under Stem.
			global::Make.Object(path, "Tip").transform.localPosition = Vector3.up * 4f;
			flower.bulbRen = global::Make.Object(go.transform, "Bulb", typeof(MeshRenderer)).GetComponent<MeshRenderer>();
			flower.normMat = new Material("FlowerBulb");
			flower.shrinkMat = new Material("FlowerBulbShrink");
		});
		return flower;
	}

	[Fact]
	public void LockOnTakesTheTargetNearestTheAimPointWhileTheButtonIsHeld()
	{
		Player player = EnterLevel();
		GenericTargetable ahead = Target<GenericTargetable>("Ahead", new Vector3(0f, 0f, 6f));
		GenericTargetable aside = Target<GenericTargetable>("Aside", new Vector3(4f, 0f, 6f));
		Engine.Run(1);
		// With both targets in view, the reticle picks the one straight ahead, nearest the aim
		// point; making that one untargetable hands the reticle to the other.
		Assert.Same(ahead.transform, TargetReticle.target);

		ahead.targetable = false;
		Engine.Run(1);
		Assert.Same(aside.transform, TargetReticle.target);

		HostInput.Hold("Target");
		Engine.Run(2);
		Assert.True(player.isTargeting);
		// Holding Target locks the reticle's target and puts the camera in its target state;
		// releasing ends both.
		Assert.Same(aside, player.target);
		Assert.Equal(CamRig.States.target, CamRig.instance.state);

		HostInput.Release("Target");
		Engine.Run(2);
		Assert.False(player.isTargeting);
		Assert.NotEqual(CamRig.States.target, CamRig.instance.state);
	}

	[Fact]
	public void TargetsOutOfReachOrSightAreSkippedAndTheFlagDisablesLockOn()
	{
		Player player = EnterLevel();
		// One target at z 19 is out of reach and one sits behind a wall from the player, so
		// neither gets the reticle.
		Target<GenericTargetable>("Far", new Vector3(0f, 0f, 19f));
		Target<GenericTargetable>("Walled", new Vector3(3f, 0f, 6f));
		Block("Wall", new Vector3(1.5f, 1.5f, 3f), new Vector3(0.2f, 3f, 6f));
		Engine.Run(1);
		Assert.Null(TargetReticle.target);

		HostInput.Hold("Target");
		Engine.Run(2);
		Assert.True(player.isTargeting);
		// With nothing to lock, holding Target still targets, with the player itself as the
		// target.
		Assert.Same(player, player.target);
		HostInput.Release("Target");
		Engine.Run(2);

		Target<GenericTargetable>("Near", new Vector3(0f, 0f, 6f));
		// The flag stops lock-on even with a near target in plain view.
		SetProgressFlag.SetFlag(eProgressFlags.Neg_HideTargetReticle, true);
		HostInput.Hold("Target");
		Engine.Run(2);
		Assert.False(player.isTargeting);
		Assert.Null(TargetReticle.target);
	}

	[Fact]
	public void KillingTheLockedEnemySlowsTimeForAMoment()
	{
		Player player = EnterLevel();
		TrainingStatue statue = Statue(new Vector3(0f, 0f, 6f), 1);
		HostInput.Hold("Target");
		Engine.Run(2);
		Assert.Same(statue, player.target);

		statue.Hurt(1, DamageTypes.slash, Vector3.forward, true);
		Engine.Run(1);
		// The kill drops the time scale to 0.3 and ends targeting; 1.1 s later it is back at 1.
		Assert.Equal(0.3f, Time.timeScale);
		Assert.False(player.isTargeting);

		Engine.RunFor(1.1f);
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void TargetedDodgeIsInvulnerableAtFirstAndAnAttackCancelsIt()
	{
		Player player = EnterLevel();
		player.dodgeCurve = global::Make.Curve(0f, 12f, 0.6f, 0f);
		HostInput.Hold("Target");
		Engine.Run(2);
		// Crouch without a move direction does not dodge, and the player stays standing.
		HostInput.Press("Crouch");
		Engine.Run(2);
		Assert.Equal(Player.States.standing, player.state);

		// A sideways move held for 0.3 s gives the dodge its direction along +x.
		HostInput.SetAxis("MoveX", 1f);
		Engine.RunFor(0.3f);
		float start = player.transform.position.x;
		HostInput.Press("Crouch");
		Engine.Run(2);
		Assert.Equal(Player.States.dodging, player.state);
		Assert.True(Anim(player).IsTriggerSet("Dodging"));
		// Hurt returns false and health stays full, so hits early in the dodge do nothing.
		Assert.False(player.Hurt(10, DamageTypes.none, -Vector3.right));
		Assert.Equal(Player.maxHp, Player.hp);

		Engine.RunFor(0.2f);
		// By 0.2 s the player is vulnerable again, but an attack then does not end the dodge. One
		// 0.1 s later does, returning the player to standing with the lock kept.
		Assert.True(player.vulnerable);
		HostInput.Press("Attack");
		Engine.Run(2);
		Assert.Equal(Player.States.dodging, player.state);
		Engine.RunFor(0.1f);
		HostInput.Press("Attack");
		Engine.Run(2);

		Assert.Equal(Player.States.standing, player.state);
		Assert.True(player.isTargeting);
		// The dodge carried the player more than 2.5 units along x.
		Assert.True(player.transform.position.x - start > 2.5f);
	}

	[Fact]
	public void AttackSwingsTheDrawnWeaponAndCombosOnlyOnceReady()
	{
		Player player = EnterLevelWithWeapons("Sword");
		NewWeapon sword = Draw(player);

		HostInput.Press("Attack");
		Engine.Run(2);
		Assert.Equal(Player.States.attacking, player.state);
		Assert.True(Anim(player).IsTriggerSet("Attack"));
		Assert.True(player.rootMotion);
		// EnableWeapon, ReadyForCombo and AttackEnd are sent by hand in place of the attack clip's
		// events.
		player.SendMessage("EnableWeapon");
		Assert.True(sword.GetComponent<BoxCollider>().enabled);

		HostInput.Press("Attack");
		Engine.Run(2);
		// A press before ReadyForCombo is not counted; one after it raises numAttacks to 2.
		Assert.Equal(1, player.numAttacks);
		player.SendMessage("ReadyForCombo");
		HostInput.Press("Attack");
		Engine.Run(2);
		Assert.Equal(2, player.numAttacks);

		player.SendMessage("AttackEnd");
		Assert.Equal(Player.States.standing, player.state);
		// AttackEnd returns the player to standing and turns the weapon's collider off.
		Assert.False(sword.GetComponent<BoxCollider>().enabled);
	}

	[Fact]
	public void AttackWithNothingDrawnDrawsTheFirstSlot()
	{
		Player player = EnterLevelWithWeapons("Axe", "Sword");
		// The active weapon starts as the Sword but not in the hand; attacking with nothing drawn
		// draws the first slot, the Axe, instead.
		Assert.Contains("Sword", player.activeWeapon.name);
		Assert.NotSame(player.locators.rHand, player.activeWeapon.transform.parent);

		HostInput.Press("Attack");
		Engine.Run(2);
		// The player is inactive during the draw; attacking works only once the draw is over.
		Assert.Equal(Player.States.inactive, player.state);
		Assert.True(Anim(player).IsTriggerSet("Draw"));
		player.SendMessage("WeaponToHand");
		Assert.Contains("Axe", player.activeWeapon.name);
		Assert.Same(player.locators.rHand, player.activeWeapon.transform.parent);

		Engine.RunFor(2f);
		HostInput.Press("Attack");
		Engine.Run(2);
		Assert.Equal(Player.States.attacking, player.state);
	}

	[Fact]
	public void TavianSlingNeedsItsFlagThenShootsTheLockedRing()
	{
		Player player = EnterLevel();
		SlingRingTarget ring = Target<SlingRingTarget>("SlingRing", new Vector3(0f, 0f, 6f));
		Engine.Run(1);
		// Without the Warden_HasSling flag, the ring never gets the reticle and Ability does
		// nothing.
		Assert.Null(TargetReticle.target);
		HostInput.Hold("Target");
		HostInput.Hold("Ability");
		Engine.Run(2);
		Assert.Equal(Player.States.standing, player.state);
		Assert.Null(player.locators.rHand.GetComponentInChildren<PlayerProjectile>());
		HostInput.Release("Target");
		HostInput.Release("Ability");
		Engine.Run(2);

		SetProgressFlag.SetFlag(eProgressFlags.Warden_HasSling, true);
		HostInput.Hold("Target");
		Engine.Run(2);
		Assert.Same(ring, player.target);
		HostInput.Press("Ability");
		Engine.Run(2);
		Assert.Equal(Player.States.inactive, player.state);
		Assert.True(Anim(player).IsTriggerSet("ShootSling"));
		// The projectile waits in the right hand until FireSlingCallback detaches it. It then
		// moves forward and is destroyed within a second, after which the player stands.
		PlayerProjectile shot = player.locators.rHand.GetComponentInChildren<PlayerProjectile>();
		Assert.NotNull(shot);
		// The sling leaves stunRatio at 0, unlike the gust below.
		Assert.Equal(0f, Player.stunRatio);

		player.SendMessage("FireSlingCallback");
		Engine.Run(2);
		Assert.Null(shot.transform.parent);
		Engine.Run(1);
		Assert.True(shot.transform.position.z > 0.2f);
		Assert.True(RunUntil(() => shot == null, 1f));
		Engine.Run(1);
		Assert.Equal(Player.States.standing, player.state);
	}

	[Fact]
	public void MedeiraChannelsIntoFlourishTargetsAndGustsAtOthers()
	{
		EnterLevel();
		SetProgressFlag.SetFlag(eProgressFlags.Warden_MedeiraUnlocked, true);
		Player medeira = SwitchForm("SwitchRight");
		Assert.Equal(WardenForms.Medeira, medeira.wardenForm);
		FlowerPlatform flower = Flower(new Vector3(0f, 0f, 6f));
		GenericTargetable post = Target<GenericTargetable>("Post", new Vector3(4f, 0f, 6f));

		HostInput.Hold("Target");
		Engine.Run(2);
		// The flower sits straight ahead, so it is locked before the post.
		Assert.Same(flower, medeira.target);
		HostInput.Hold("Ability");
		// Holding Ability on the flower channels: it grows the flower and shows a beam, and
		// releasing stands the player back up.
		Engine.RunFor(0.5f);
		Assert.True(flower.growForce > 0f);
		Assert.True(Anim(medeira).GetBool("FlourishChannel"));
		Assert.NotNull(GameObject.Find("FlourishBeam"));
		HostInput.Release("Ability");
		Engine.Run(2);
		Assert.Equal(Player.States.standing, medeira.state);
		Assert.False(Anim(medeira).GetBool("FlourishChannel"));
		Assert.Equal(0f, Player.stunRatio);
		HostInput.Release("Target");
		Engine.Run(2);

		// With the flower untargetable the post is locked. Ability on it casts a gust instead,
		// raising stunRatio above 0.9, and FireGustCallback spawns a projectile heading toward the
		// post at +x.
		flower.targetable = false;
		HostInput.Hold("Target");
		Engine.Run(2);
		Assert.Same(post, medeira.target);
		HostInput.Press("Ability");
		Engine.Run(2);
		Assert.True(Anim(medeira).IsTriggerSet("FlourishCast"));
		Assert.True(Player.stunRatio > 0.9f);
		medeira.SendMessage("FireGustCallback");
		Engine.Run(2);

		GameObject gust = GameObject.Find("GustProjectile(Clone)");
		Assert.NotNull(gust);
		Assert.True(gust.transform.position.x > 0.1f);
	}

	[Fact]
	public void BittLightsFirePotsAndStunsOthersOncePerCooldown()
	{
		EnterLevel();
		SetProgressFlag.SetFlag(eProgressFlags.Warden_BittUnlocked, true);
		Player bitt = SwitchForm("SwitchLeft");
		Assert.Equal(WardenForms.Bitt, bitt.wardenForm);
		FireFunnelPot pot = Target<FireFunnelPot>("FirePot", new Vector3(0f, 0f, 6f));
		TrainingStatue statue = Statue(new Vector3(4f, 0f, 6f), 5);

		HostInput.Hold("Target");
		Engine.Run(2);
		Assert.Same(pot, bitt.target);
		HostInput.Press("Ability");
		// The ability on the pot lifts Bitt to a height between 1.5 and 2.5 and drops the lock;
		// Bitt stays inactive until standing again.
		Engine.RunFor(1f);
		Assert.False(bitt.isTargeting);
		Assert.Equal(Player.States.inactive, bitt.state);
		Assert.InRange(bitt.transform.position.y, 1.5f, 2.5f);
		Assert.True(RunUntil(() => bitt.state == Player.States.standing));
		// Health is still full, and a later hit flinches as usual, standing again within 1.5 s.
		Assert.Equal(Player.maxHp, Player.hp);
		bitt.Hurt(10, DamageTypes.none, Vector3.back);
		Assert.True(Anim(bitt).IsTriggerSet("Flinch"));
		Assert.True(RunUntil(() => bitt.state == Player.States.standing, 1.5f));
		HostInput.Release("Target");
		Engine.Run(2);

		pot.targetable = false;
		HostInput.Hold("Target");
		Engine.Run(2);
		Assert.Same(statue, bitt.target);
		HostInput.Press("Ability");
		Engine.Run(2);
		// On another target the ability is a quick flash: FireFlashCallback triggers the statue's
		// Stun and creates a Lightning object.
		Assert.True(Anim(bitt).IsTriggerSet("BittQuick"));
		bitt.SendMessage("FireFlashCallback");
		Assert.True(statue.GetComponent<Animator>().IsTriggerSet("Stun"));
		Assert.NotNull(GameObject.Find("Lightning"));

		bitt.SendMessage("StandInit");
		// One second after standing, a second press does nothing, so the cooldown is longer than
		// that.
		Engine.RunFor(1f);
		HostInput.Press("Ability");
		Engine.Run(2);
		Assert.Equal(Player.States.standing, bitt.state);
	}

	[Fact]
	public void SwitchingFormsSkipsLockedOnesAndEachFormKeepsItsOwnWeapons()
	{
		Player tavian = EnterLevelWithWeapons("Sword");
		// A campfire rested at names the scene, so the save is written to disk.
		SaveSystem.state.lastCampfireScene = "01-0-IntroSequence";
		tavian.Teleport(new Vector3(2f, 0f, 3f));
		// Only Tavian is unlocked, so SwitchRight does nothing.
		HostInput.Press("SwitchRight");
		Engine.RunFor(2f);
		Assert.Same(tavian, Player.instance);
		Assert.Equal(Player.States.standing, tavian.state);

		SetProgressFlag.SetFlag(eProgressFlags.Warden_BittUnlocked, true);
		HostInput.Press("SwitchRight");
		Engine.RunFor(0.5f);
		Assert.True(Anim(tavian).IsTriggerSet("Shapeshift"));
		// Time runs slowed during the shapeshift and is back at 1 once the new form has taken
		// over.
		Assert.True(Time.timeScale < 1f);
		Assert.True(RunUntil(() => Player.instance != tavian, 2f));
		Engine.Run(1);

		Player bitt = Player.instance;
		Assert.Equal(WardenForms.Bitt, bitt.wardenForm);
		Assert.True(tavian == null);
		// Bitt appears where Tavian stood, with no weapon.
		AssertAt(new Vector3(2f, 0f, 3f), bitt);
		Assert.Null(bitt.activeWeapon);
		Assert.Equal(1f, Time.timeScale);
		// Tavian's sword is kept in the save's per-form weapon list, and one save file is on disk.
		Assert.Contains("Sword", SaveSystem.state.weaponLists[WardenForms.Tavian][0].name);
		Assert.Single(Directory.GetFiles(Path.Combine(dataPath, "Saves")));

		bitt.SendMessage("StandInit");
		// With Medeira locked, SwitchRight from Bitt goes back to Tavian.
		tavian = SwitchForm("SwitchRight");
		Assert.Equal(WardenForms.Tavian, tavian.wardenForm);
		Assert.Contains("Sword", tavian.activeWeapon.name);
		// Tavian returns with the sword at the hip, not in the hand.
		Assert.Same(tavian.locators.swordHip, tavian.activeWeapon.transform.parent);
	}

	[Fact]
	public void SmallHitsFlinchAndHeavyOnesThrowThePlayerBack()
	{
		Player player = EnterLevel();

		// 10 damage flinches the player and peeks the blood panel; a second hit straight after is
		// refused.
		player.Hurt(10, DamageTypes.none, Vector3.back);
		Engine.Run(1);
		Assert.Equal(Player.States.inactive, player.state);
		Assert.True(Anim(player).IsTriggerSet("Flinch"));
		Assert.True(WardenBehaviour.uGUI.bloodPanel.anim.IsTriggerSet("Peek"));
		Assert.False(player.Hurt(10, DamageTypes.none, Vector3.back));
		Engine.RunFor(1f);
		Assert.Equal(Player.States.standing, player.state);

		// 20 damage throws the player back into flyback instead, landing beyond z -3; 60 - 10 - 20
		// = 30.
		player.Hurt(20, DamageTypes.none, Vector3.back);
		Engine.Run(2);
		Assert.Equal(Player.States.flyback, player.state);
		Assert.True(Anim(player).IsTriggerSet("Flyback"));
		Assert.True(RunUntil(() => player.state == Player.States.standing, 3f));

		Assert.True(player.transform.position.z < -3f);
		Assert.Equal(30f, Player.hp);
	}

	[Fact]
	public void RegenerationWaitsSevenSecondsThenRefillsOnlyTheDamagedPip()
	{
		Player player = EnterLevel();

		// 60 - 25 = 35, inside the pip from 20 to 40. Nothing heals by 6.9 s; by 9.9 s that pip is
		// refilled to 40, and the pip above is not.
		player.Hurt(25, DamageTypes.none, Vector3.back);
		Engine.RunFor(6.9f);
		Assert.Equal(35f, Player.hp);
		Engine.RunFor(3f);
		Assert.Equal(40f, Player.hp);
		Engine.RunFor(3f);
		Assert.Equal(40f, Player.hp);
	}

	[Fact]
	public void DeathReloadsTheLevelAtTheLastCheckpoint()
	{
		Player player = EnterLevel();
		Zone("Checkpoint", "Zones/Checkpoint", 15, new Vector3(0f, 0f, 10f), new Vector3(4f, 2f, 2f));
		HostInput.SetAxis("MoveY", 1f);
		// Walking past z 16 carries the player through the checkpoint zone centred at z 10.
		Assert.True(RunUntil(() => player.transform.position.z > 16f));
		HostInput.SetAxis("MoveY", 0f);
		// The stat may be absent before the first defeat, so it reads as 0 then.
		int defeats = CheevoManager.stats.ContainsKey(eStats.TimesDefeatedTavian) ? CheevoManager.stats[eStats.TimesDefeatedTavian] : 0;

		player.Hurt(100, DamageTypes.none, Vector3.back);
		Engine.Run(1);
		Assert.Equal(Player.States.inactive, player.state);
		Assert.True(Anim(player).GetBool("Dead"));
		Assert.Equal(defeats + 1, CheevoManager.stats[eStats.TimesDefeatedTavian]);
		Engine.RunFor(4.1f);

		// After 4.1 s the same player object remains, the test-built checkpoint zone is gone, and
		// the player stands at the checkpoint with full health.
		Assert.Same(player, Player.instance);
		Assert.Null(GameObject.Find("Checkpoint"));
		AssertAt(new Vector3(0f, 0f, 10f), player);
		Assert.Equal(Player.maxHp, Player.hp);
		Assert.False(Anim(player).GetBool("Dead"));
		// Control comes back 2.6 s later.
		Engine.RunFor(2.6f);
		Assert.Equal(Player.States.standing, player.state);
	}

	[Fact]
	public void FallingOutOfTheLevelVoidsBackToTheCheckpointAndItsLight()
	{
		Player player = EnterLevel();
		Zone("Checkpoint", "Zones/Checkpoint", 15, new Vector3(0f, 0f, 10f), new Vector3(4f, 2f, 2f));
		// The light at the checkpoint is saved for comparison, and red is set once the player is
		// past the checkpoint.
		Color checkpointLight = AmbientLightController.lightColour;
		HostInput.SetAxis("MoveY", 1f);
		Assert.True(RunUntil(() => player.transform.position.z > 12f));
		HostInput.SetAxis("MoveY", 0f);
		AmbientLightController.SetStates(Color.red, Color.red);

		// x 600 is off the level, so the player falls; below y -150 the void-out leaves the player
		// inactive and invulnerable.
		player.Teleport(new Vector3(600f, 0f, 0f));
		Assert.True(RunUntil(() => player.transform.position.y < -150f));
		Engine.Run(1);
		Assert.Equal(Player.States.inactive, player.state);
		Assert.False(player.vulnerable);
		Engine.RunFor(4.1f);

		// After 4.1 s the player stands at the checkpoint with full health and the saved light
		// colour.
		AssertAt(new Vector3(0f, 0f, 10f), player);
		Assert.Equal(Player.States.standing, player.state);
		Assert.Equal(checkpointLight, AmbientLightController.lightColour);
		Assert.Equal(Player.maxHp, Player.hp);
		Assert.False(Anim(player).GetBool("Dead"));
	}
}
