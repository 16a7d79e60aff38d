/*
 * Drives each enemy type through its own behaviour in a level with the player. MakeEnemy places an
 * enemy at a position and facing and runs a setup callback on it. Part and Spike add child
 * objects, and Make.Field fills private fields. Tests then advance time, send animation events
 * with SendMessage and check animator triggers, colliders, Player.hp, enemy hp and the kill
 * counters in CheevoManager.stats. Spike gives an enemy a damaging trigger box, and Cue adds a
 * named sound whose playing flag shows which sound fired.
 */
using System.Linq;
using UnityEngine;
using SolriVia;
using Xunit;

/// <summary>
/// Each enemy's own rules on top of the common AI, in a level with the player. Animation events are sent
/// by name; "IdleInit" stands for the end of a Wake or Alert clip handing back to the AI.
/// </summary>
public class EnemyKindsTests : EnemyTest
{
	/// <summary>A natural weapon (a horn, spikes, a shield's rim): a kinematic trigger box under the owner.</summary>
	static Collider Spike(Component owner, Vector3 at, int damage = 10)
	{
		GameObject spike = Part(owner, "Spike", typeof(BoxCollider), typeof(Rigidbody), typeof(NaturalWeapon));
		spike.transform.localPosition = at;
		// A trigger on a kinematic body reports overlaps without physics or gravity moving it.
		spike.GetComponent<BoxCollider>().isTrigger = spike.GetComponent<Rigidbody>().isKinematic = true;
		spike.GetComponent<NaturalWeapon>().damage = damage;
		return spike.GetComponent<Collider>();
	}

	/// <summary>
	/// The owner must already carry a SoapboxManager; the new agent is made as its child under the
	/// given name.
	/// </summary>
	static SoapboxAgent Cue(Component owner, string name)
	{
		return Part(owner.GetComponent<SoapboxManager>(), name, typeof(SoapboxAgent)).GetComponent<SoapboxAgent>();
	}

	[Fact]
	public void MeretianSoldierTauntsChargesShieldBashesLaughsAndDropsItsShield()
	{
		Player player = EnterLevel();
		// The shield is a prefab asset with its own 20-damage rim spike; the soldier spawns it at
		// the hand set through leftHandLoc.
		ShieldScript shield = Engine.BuildAsset(() =>
		{
			GameObject prefab = Part(null, "Shield", typeof(Rigidbody), typeof(ShieldScript));
			prefab.GetComponent<Rigidbody>().isKinematic = true;
			Spike(prefab.transform, Vector3.zero, 20);
			return prefab.GetComponent<ShieldScript>();
		});
		MeretianSoldierScript soldier = MakeEnemy<MeretianSoldierScript>(new Vector3(0f, 0f, 8f), 180f, e =>
		{
			e.stats.attackRange = 3f;
			Transform hand = Part(e, "LHand").transform;
			hand.localPosition = new Vector3(0f, 1f, 1f);
			global::Make.Field(e, "leftHandLoc", hand);
			global::Make.Field(e, "shieldPrefab", shield);
		});
		// The rim is found under the soldier, so the shield has already been spawned and parented
		// when the enemy is made.
		Collider rim = soldier.GetComponentInChildren<NaturalWeapon>().GetComponent<Collider>();

		// From spawn: by 1.9 s it taunts without leaving z 8, by 2.4 s it charges with the rim
		// armed, and by 3.9 s it attacks within 3 of the origin with the rim off again.
		Engine.RunFor(1.9f);
		Assert.True(Triggered(soldier, "Taunt") && soldier.pos.z == 8f);
		Engine.RunFor(0.5f);
		Assert.True(Triggered(soldier, "Charge") && rim.enabled);
		Engine.RunFor(1.5f);
		Assert.True(Triggered(soldier, "Attack") && !rim.enabled && soldier.pos.z < 3f);

		// Places the player 1.5 ahead of the soldier so that the bash sent next lands.
		player.Teleport(soldier.pos + soldier.fwd * 1.5f);
		soldier.SendMessage("ShieldBash");
		Engine.Run(3);
		Assert.True(Player.hp == 40f && player.state == Player.States.flyback);
		Engine.RunFor(0.2f);
		soldier.SendMessage("AttackEnd");
		Assert.True(Triggered(soldier, "Laugh") && !rim.enabled);

		Hit(soldier, 100);
		// On death the shield leaves the soldier and its body turns non-kinematic, so it falls
		// free.
		Assert.True(soldier.GetComponentInChildren<ShieldScript>() == null && !rim.transform.parent.GetComponent<Rigidbody>().isKinematic);
		Assert.Equal(1, CheevoManager.stats[eStats.SwordsmenSlain]);
	}

	[Fact]
	public void PoltoAlertsThenChargesOrPouncesByArchetypeRagdollsAndCountsFlybackDeaths()
	{
		EnterLevel();
		NewPoltoScript light = MakeEnemy<NewPoltoScript>(new Vector3(0f, 0f, 8f), 180f, e =>
		{
			// Archetype 1 pounces and 2 charges, as the triggers below show; the Spine body is the
			// light polto's ragdoll part.
			global::Make.Field(e, "archetype", 1);
			Part(e, "Spine", typeof(BoxCollider), typeof(Rigidbody));
		});
		NewPoltoScript medium = MakeEnemy<NewPoltoScript>(new Vector3(0f, 0f, -8f), 0f, e => global::Make.Field(e, "archetype", 2));
		NewPoltoScript culled = MakeEnemy<NewPoltoScript>(new Vector3(60f, 0f, 0f), 0f, e => e.stats.cullAtDistance = e.stats.flysBackOnHurt = true);
		Rigidbody spine = light.GetComponentInChildren<Rigidbody>();

		Engine.RunFor(1f);
		Assert.True(Triggered(light, "Alert") && Triggered(medium, "Alert"));
		// Until the ragdoll is activated, its bodies stay kinematic with their colliders off.
		Assert.True(spine.isKinematic && !spine.GetComponent<Collider>().enabled);
		light.SendMessage("IdleInit");
		medium.SendMessage("IdleInit");
		Engine.RunFor(0.3f);
		Assert.True(Triggered(medium, "Charge") && !Triggered(light, "Charge"));
		Engine.RunFor(1f);
		// The pounce carries the light polto from z 8 to between 5 and 6.
		Assert.True(Triggered(light, "Pounce") && !Triggered(medium, "Pounce") && light.pos.z > 5f && light.pos.z < 6f);
		light.SendMessage("ActivateRagdoll");
		Assert.False(spine.isKinematic || light.GetComponent<Animator>().enabled || !spine.GetComponent<Collider>().enabled);

		// Sixty units away, the cull flag has switched off the far polto's navigation.
		Engine.RunFor(4f);
		Assert.False(culled.GetComponent<NavMeshAgent>().enabled);
		HurtTrap(culled, 1).Activate();
		Engine.RunFor(2f);
		culled.SendMessage("FlybackEnd");
		Assert.True(culled.isDead && CheevoManager.stats[eStats.PoltosFlybacked] == 1);
		// A flyback death counts only in PoltosFlybacked; PortosSlain first appears when a hit
		// kills the medium one.
		Assert.False(CheevoManager.stats.ContainsKey(eStats.PortosSlain));
		Hit(medium, 100);
		Assert.Equal(1, CheevoManager.stats[eStats.PortosSlain]);
	}

	[Fact]
	public void TsarrDetonatorExplodesIntoGibsHurtingAllAroundWhileABehemothDiesWhole()
	{
		EnterLevel();
		Tsarr detonator = MakeEnemy<Tsarr>(new Vector3(0f, 0f, 3.5f), 180f, e =>
		{
			e.archetype = Tsarr.TsarrArchetypes.detonator;
			e.stats.attackRange = 3f;
			// The gib starts hidden under the detonator; only the explosion shows it and unparents
			// it.
			e.gibs = new[] { Part(e, "Gib", typeof(BoxCollider), typeof(Rigidbody)).GetComponent<Rigidbody>() };
		});
		Tsarr behemoth = MakeEnemy<Tsarr>(new Vector3(2f, 0f, 3.5f), 0f, e =>
		{
			e.archetype = Tsarr.TsarrArchetypes.behemoth;
			e.stats.hp = 30;
		});
		Rigidbody gib = detonator.gibs[0];

		Engine.RunFor(1f);
		Assert.Equal(5, detonator.GetComponent<Animator>().GetInteger("Archetype"));
		Assert.Equal(6, behemoth.GetComponent<Animator>().GetInteger("Archetype"));
		Assert.True(Triggered(detonator, "Alert") && !gib.gameObject.activeSelf);
		detonator.SendMessage("IdleInit");
		Engine.RunFor(0.5f);
		// Within attack range the detonator explodes instead of attacking.
		Assert.True(Triggered(detonator, "Explode") && !Triggered(detonator, "Attack"));

		detonator.SendMessage("ExplodeCallback");
		Engine.Run(1);
		// The blast hurts the player and the behemoth two units away by the same 5 points, taking
		// the behemoth from 30 to 25.
		Assert.True(Player.hp == 55f && behemoth.stats.hp == 25);
		Assert.True(detonator == null && gib.gameObject.activeSelf && gib.transform.parent == null);
		// The self-destruct doesn't count toward TSARR_TAKENDOWN; killing the behemoth, which
		// stays in the scene, counts it once.
		Assert.False(CheevoManager.stats.ContainsKey(eStats.TSARR_TAKENDOWN));
		Hit(behemoth, 100);
		Engine.Run(1);
		Assert.True(behemoth != null && CheevoManager.stats[eStats.TSARR_TAKENDOWN] == 1);
	}

	[Fact]
	public void MudmanBarksInItsSleepWakesToNoiseSlamsAndTakesItsTweakmenAndTrapsWithIt()
	{
		EnterLevel();
		CountingTrap rupture = Make<CountingTrap>("Rupture");
		RhinoBeetleScript tweakman = null;
		Mudman mudman = MakeEnemy<Mudman>(new Vector3(0f, 0f, 6f), 0f, e =>
		{
			e.stats.hearingMultiplyer = 2f;
			e.wakeTrap = rupture;
			// The tweakman is made as a child of the mudman.
			tweakman = MakeEnemy<RhinoBeetleScript>(new Vector3(0f, 0f, 9f), 0f, null, e.transform);
		});
		SoapboxAgent bark = Cue(mudman, "Bark"), wake = Cue(mudman, "Wake"), slam = Cue(mudman, "Slam");

		Engine.RunFor(20f);
		Assert.True(bark.playing);
		// While asleep the mudman keeps barking, its collider is off and its tweakman can't be
		// targeted.
		Assert.False(wake.playing || mudman.GetComponent<Collider>().enabled || tweakman.targetable);
		// Pressing Jump wakes it at once, with its collider turned back on.
		Press("Jump");
		Assert.True(wake.playing && Triggered(mudman, "Wake") && mudman.GetComponent<Collider>().enabled);
		mudman.SendMessage("Slam");
		Assert.True(slam.playing && GameObject.Find("MudSmash-Big"));

		Hit(mudman, 100);
		// Sent after the killing hit, WakeTraps fires the wake trap once; by then the tweakman is
		// dead too.
		mudman.SendMessage("WakeTraps");
		Assert.True(tweakman.isDead && rupture.on == 1);
		Assert.Equal(1, CheevoManager.stats[eStats.MudmenSlain]);
	}

	[Fact]
	public void RhinoBeetleArmsItsHornWithItsAngryEyesAndSpinnerRecoilsAtHalfStrengthOnceItHits()
	{
		EnterLevel();
		RhinoBeetleScript rhino = MakeEnemy<RhinoBeetleScript>(new Vector3(5f, 0f, 0f), 270f, e =>
		{
			global::Make.Field(e, "eyeRenderer", Part(e, "Eyes", typeof(MeshRenderer)).GetComponent<Renderer>());
			// The horn sits 4.5 ahead of a rhino 5 units out that faces the origin, and it stays
			// disabled until the eyes turn angry.
			Spike(e, new Vector3(0f, 1f, 4.5f));
		});
		SpinnerScript spinner = MakeEnemy<SpinnerScript>(new Vector3(0f, 0f, 6f), 180f, e =>
		{
			e.stats.attackRange = 4f;
			e.gameObject.AddComponent<Rigidbody>();
			e.gameObject.AddComponent<BoxCollider>().center = Vector3.up * 0.5f;
			e.GetComponentInChildren<Renderer>().materials = new[] { new Material("Shell"), new Material("Light") };
			e.spinSound = e.gameObject.AddComponent<AudioSource>();
			e.attackSpeedCurve = global::Make.Curve(0f, 1f, 1f, 1f);
			Spike(e, Vector3.up);
		});
		Collider horn = rhino.GetComponentInChildren<NaturalWeapon>().GetComponent<Collider>();
		Rigidbody body = spinner.GetComponent<Rigidbody>();

		Engine.Run(2);
		Assert.False(horn.enabled);
		rhino.SendMessage("SetEyesAngry");
		Engine.RunFor(1.1f);
		Assert.True(horn.enabled && Player.hp == 50f);
		// Angry eyes give the eye renderer a red emission.
		Assert.True(rhino.transform.FindChild("Eyes").GetComponent<Renderer>().material.GetColor("_EmissionColor").r > 0.99f);
		rhino.SendMessage("SetEyesPassive");
		Engine.RunFor(0.3f);
		Assert.False(horn.enabled);

		Assert.True(Triggered(spinner, "Attack") && spinner.spinSound.pitch == 1.7f);
		// push is the change in forward speed over 0.2 s of the spin attack; it is negative,
		// toward the player.
		float speed = body.velocity.z;
		Engine.RunFor(0.2f);
		float push = body.velocity.z - speed;
		Assert.True(push < 0f);
		Engine.RunFor(1.2f);
		Assert.Equal(40f, Player.hp);
		speed = body.velocity.z;
		Engine.RunFor(0.2f);
		// After hitting the player (hp 40), the change over the same interval should be -0.5 times
		// push: a recoil the other way at half strength, checked to two decimals.
		Assert.Equal(-0.5f, (body.velocity.z - speed) / push, 2);
	}

	[Fact]
	public void SpikesSparingTheirOwnKindHurtAnotherKindWhateverTheOwnersName()
	{
		EnterLevel();
		RhinoBeetleScript other = MakeEnemy<RhinoBeetleScript>(new Vector3(10f, 0f, 2f));
		NaturalWeapon horn = null;
		MakeEnemy<RhinoBeetleScript>(new Vector3(10f, 0f, 0f), 0f, e =>
		{
			e.name = "Rhino";
			horn = Spike(e, new Vector3(0f, 1f, 2f)).GetComponent<NaturalWeapon>();
			// The owner is renamed so that the outcome does not rest on names; horn.Enable arms
			// the spike without any attack.
			horn.dontHitOwnKind = true;
		});
		horn.Enable();
		Engine.Run(2);
		Assert.Equal(15, other.stats.hp);
	}

	[Fact]
	public void WhiplashWakesAsThePlayerNearsTakesUpItsWeaponAndOpensTheWayWhenKilled()
	{
		EnterLevel();
		CountingTrap bridge = Make<CountingTrap>("Bridge");
		WhiplashScript whiplash = MakeEnemy<WhiplashScript>(new Vector3(0f, 0f, 14f), 180f, e =>
		{
			e.stats.weaponLists.weaponsHeat1 = new[] { Assets.Weapons[0] };
			e.stats.wepLoc = Part(e, "RHand").transform;
			// The weapon starts under WeaponLocator_Off, three levels down, until the pickup event
			// moves it to the hand.
			Part(Part(Part(e, "Whiplash_MainMover").transform, "Root_Whiplash").transform, "WeaponLocator_Off");
			e.onDeathTrap = bridge;
		});

		Engine.RunFor(1f);
		NewWeapon weapon = whiplash.GetComponentInChildren<NewWeapon>();
		Assert.False(weapon.transform.parent.name != "WeaponLocator_Off" || Triggered(whiplash, "Wake") || whiplash.GetComponent<Collider>().enabled);
		// Walking to z 5 wakes it and turns its collider on.
		WalkTo(5f);
		Assert.True(Triggered(whiplash, "Wake") && whiplash.GetComponent<Collider>().enabled);
		whiplash.SendMessage("PickupStartingWeapon");
		Assert.Same(whiplash.stats.wepLoc, weapon.transform.parent);

		Hit(whiplash, 100);
		// Death fires the bridge trap, drops the weapon free of the enemy and registers it as a
		// pickup.
		Assert.True(bridge.on == 1 && weapon.transform.parent == null && NewWeapon.allWeaponPickups.Contains(weapon));
		Assert.Equal(1, CheevoManager.stats[eStats.WHIPLASH_KILLED]);
	}

	[Fact]
	public void NeedlenoseShootsAcornsAtThePlayerHidesWhenTheyCloseInAndCountsTheirKill()
	{
		EnterLevel();
		Needlenose needlenose = MakeEnemy<Needlenose>(new Vector3(0f, 0f, 10f), 180f, e =>
		{
			e.stats.visionRange = 15f;
			e.stats.attackRange = 12f;
			// Equal minimum and maximum cooldowns fix the wait between shots at 5 s.
			e.stats.minAttackCooldown = e.stats.maxAttackCooldown = 5f;
		});

		Engine.Run(1);
		AcornBullet acorn = needlenose.GetComponentInChildren<AcornBullet>();
		Assert.Same(needlenose.head.transform, acorn.transform.parent);
		Assert.True(Triggered(needlenose, "Wake") && needlenose.targetable);
		needlenose.SendMessage("IdleInit");
		Engine.RunFor(5f);
		Assert.True(Triggered(needlenose, "Attack"));
		needlenose.SendMessage("Shoot");
		Engine.RunFor(0.5f);
		Assert.True(Player.hp == 50f && acorn.transform.parent == null);
		// Shooting releases the acorn that waited on the head and loads a new one.
		Assert.NotSame(acorn, needlenose.GetComponentInChildren<AcornBullet>());

		Engine.RunFor(0.6f);
		// Closing in to z 6 makes it hide and become untargetable.
		WalkTo(6f);
		Assert.True(Triggered(needlenose, "Hide") && !needlenose.targetable);
		Hit(needlenose, 100);
		Assert.Equal(1, CheevoManager.stats[eStats.NeedlenosesSlain]);
	}

	[Fact]
	public void PotshotPuffsACloudLobsAMortarOntoThePlayerAndStreamsPoison()
	{
		EnterLevel();
		PotshotProjectile[] shots = Engine.BuildAsset(() => new[]
		{
			Part(null, "Mortar", typeof(Rigidbody), typeof(SphereCollider), typeof(MeshRenderer), typeof(PotshotMortar)).GetComponent<PotshotProjectile>(),
			Part(null, "Cloud", typeof(Rigidbody), typeof(BoxCollider), typeof(PotshotCloud)).GetComponent<PotshotProjectile>()
		});
		// The cloud is a kinematic trigger, so it overlaps the player instead of bouncing off.
		shots[1].GetComponent<BoxCollider>().isTrigger = shots[1].GetComponent<Rigidbody>().isKinematic = true;
		PotshotScript mortarPot = MakeEnemy<PotshotScript>(new Vector3(0f, 0f, 12f), 180f, e =>
		{
			e.stats.visionRange = 15f;
			e.projectilePrefab = shots[0];
		});
		PotshotScript cloudPot = MakeEnemy<PotshotScript>(new Vector3(-2f, 0f, 0f), 90f, e => e.projectilePrefab = shots[1]);

		Engine.Run(2);
		Assert.True(Triggered(mortarPot, "Wake"));
		cloudPot.SendMessage("SpitMortar");
		Engine.RunFor(0.2f);
		// Spat by the cloud pot, the shot becomes poison spew: the player loses 5 and no cloud
		// instance remains.
		Assert.True(Player.hp == 55f && GameObject.Find("SpewPoison") && !GameObject.Find("Cloud(Clone)"));
		Engine.RunFor(1.1f);
		mortarPot.SendMessage("SpitMortar");
		Transform shell = GameObject.Find("Mortar(Clone)").transform;
		float peak = 0f;
		// Steps two frames at a time for at most 30 rounds until hp changes, keeping the shell's
		// highest point; a peak above 7 shows a lobbed arc.
		for (int i = 0; i < 30 && Player.hp == 55f; i++, Engine.Run(2))
			peak = System.Math.Max(peak, shell.position.y);
		Assert.True(peak > 7f && Player.hp == 50f);

		cloudPot.SendMessage("StreamPoisonStart");
		Engine.RunFor(1f);
		cloudPot.SendMessage("StreamPoisonEnd");
		Engine.RunFor(0.3f);
		int streams = Engine.LiveObjects().Count(o => o.name == "SpewPoisonStream");
		Engine.RunFor(1f);
		// The stream count after StreamPoisonEnd is above four and stays the same over the next
		// second, so no new streams start after the end.
		Assert.True(streams > 4 && streams == Engine.LiveObjects().Count(o => o.name == "SpewPoisonStream"));
	}

	[Fact]
	public void MudsquirtsExplodeOnReachingThePlayerWhenTouchedOrAfterFifteenSeconds()
	{
		EnterLevel();
		WalkTo(2f);
		MudsquirtScript runner = MakeEnemy<MudsquirtScript>(new Vector3(0f, 0f, 10f), 180f, e => e.stats.runSpeed = 4f);
		MudsquirtScript touched = MakeEnemy<MudsquirtScript>(new Vector3(-20f, 0f, 0f), 90f);
		MudsquirtScript stray = MakeEnemy<MudsquirtScript>(new Vector3(0f, 0f, -40f), 0f);

		// Five damage takes it to 25; it explodes between 0.25 and 0.35 s after the touch.
		HurtTrap(touched, 5).Activate();
		Assert.Equal(25, touched.stats.hp);
		Engine.RunFor(0.25f);
		Assert.True(touched != null && runner != null);
		Engine.RunFor(0.1f);
		Assert.True(touched == null && GameObject.Find("BombShockwave"));
		Engine.RunFor(2f);
		Assert.True(runner == null);
		// The stray never reaches the player: it is still there at 14.85 s (0.25 + 0.1 + 2 + 12.5)
		// and gone by 15.35 s.
		Engine.RunFor(12.5f);
		Assert.True(stray != null);
		Engine.RunFor(0.5f);
		Assert.True(stray == null);
	}

	[Fact]
	public void EyeBlockRollsBetweenItsWaypointsAndReversesWhenHitButNeverHurts()
	{
		EnterLevel();
		AudioSource scrape = Make<AudioSource>("Scrape");
		WaypointSet lane = Make<WaypointSet>("Lane");
		Make<PatrolWaypoint>("West", lane.transform).transform.position = new Vector3(-5f, 0f, 10f);
		Make<PatrolWaypoint>("East", lane.transform).transform.position = new Vector3(5f, 0f, 10f);
		EyeBlock block = MakeEnemy<EyeBlock>(new Vector3(0f, 0f, 10f), 180f, e =>
		{
			Spike(e, Vector3.zero);
			// navInfo is private and is set through Make.Field with the single lane.
			global::Make.Field(e, "navInfo", new EnemyScript.NavInfo { waypointSets = new[] { lane } });
		});

		Engine.RunFor(2.4f);
		// By 2.4 s it has reached the west waypoint, and the scrape is silent while it waits
		// there.
		Assert.True(block.pos.x < -4.95f && scrape.volume == 0f);
		Engine.RunFor(0.6f);
		Assert.Equal(-5f, block.pos.x, 1);
		Engine.RunFor(1.5f);
		// By 4.5 s it rolls back east with the scrape audible.
		Assert.True(block.pos.x > -3f && scrape.volume > 0f);
		// The hit registers but hp stays at int.MaxValue, and the next half second moves it west
		// again, reversing its course.
		Assert.True(Hit(block, 50) && block.stats.hp == int.MaxValue);
		float hitAt = block.pos.x;
		Engine.RunFor(0.5f);
		Assert.True(block.pos.x < hitAt);
	}

	[Fact]
	public void LockjawSnapsAtWhatStepsInAndStabsAllWithinReachWhileAShmotFlees()
	{
		EnterLevel();
		LockjawScript lockjaw = null;
		RhinoBeetleScript bystander = null;
		ShmotScript shmot = null;
		Engine.Build(() =>
		{
			lockjaw = Part(null, "Lockjaw", typeof(BoxCollider), typeof(Animator), typeof(SoapboxManager), typeof(LockjawScript)).GetComponent<LockjawScript>();
			// The lockjaw's box is a trigger, so nothing snaps until the player walks into it at z
			// 3.8.
			lockjaw.GetComponent<BoxCollider>().isTrigger = true;
			lockjaw.transform.position = new Vector3(0f, 0.5f, 4f);
			bystander = MakeEnemy<RhinoBeetleScript>(new Vector3(1.2f, 0f, 4f), 0f);
			shmot = Part(null, "Shmot", typeof(NavMeshAgent), typeof(Animator), typeof(ShmotScript)).GetComponent<ShmotScript>();
			Part(shmot, "Body", typeof(MeshRenderer));
			shmot.transform.position = new Vector3(-2f, 0f, 2f);
			shmot.textures = new Texture[] { new Texture2D(1, 1, TextureFormat.RGB24, false) };
		});
		SoapboxAgent attack = Cue(lockjaw, "Attack");

		Engine.Run(2);
		Assert.False(Triggered(lockjaw, "Snap"));
		Assert.True(shmot.GetComponentInChildren<Renderer>().material.mainTexture && shmot.GetComponent<NavMeshAgent>().speed == 15f);
		WalkTo(3.8f);
		Assert.True(Triggered(lockjaw, "Snap") && attack.playing);
		lockjaw.SendMessage("SnapCallback");
		// The snap hurts both the player and the bystander 1.2 units away; both are checked as
		// ranges.
		Assert.True(Player.hp >= 36f && Player.hp <= 55f && bystander.stats.hp >= 1 && bystander.stats.hp <= 20);
		// The shmot has fled more than 5 units from the player on the ground plane.
		Assert.True(SuperBehaviour.Flatten(shmot.transform.position - Player.instance.pos).magnitude > 5f);
	}

	[Fact]
	public void TrainingEmperorBlocksUntilTargetedOrDodgedAndTeachesOnAnInvincibleHit()
	{
		Player player = EnterLevel();
		CountingTrap hint = Make<CountingTrap>("Hint");
		TrainingEmperorScript targetLesson = MakeEnemy<TrainingEmperorScript>(new Vector3(0f, 0f, 6f), 180f, e =>
		{
			e.mode = TrainingEmperorScript.Mode.mustTarget;
			e.trapOnInvincibleHit = hint;
		});
		TrainingEmperorScript dodgeLesson = MakeEnemy<TrainingEmperorScript>(new Vector3(3f, 0f, 10f), 180f, e => e.mode = TrainingEmperorScript.Mode.mustDodge);

		Engine.Run(2);
		Assert.False(targetLesson.vulnerable || dodgeLesson.vulnerable);
		Assert.Equal((int)WardenLayers.EnemyBlock, targetLesson.gameObject.layer);
		// Untargeted, the emperor sits on the EnemyBlock layer; the hit fires the hint once and hp
		// reads 25.
		Assert.True(Hit(targetLesson, 5) && targetLesson.stats.hp == 25 && hint.on == 1);
		Rewired.HostInput.Hold("Target");
		Engine.Run(3);
		Assert.Same(targetLesson, player.target);
		Assert.Equal((int)WardenLayers.Enemy, targetLesson.gameObject.layer);
		Hit(targetLesson, 5);
		// Targeted, it moves to the Enemy layer, and a hit lowers hp from 25 to 20 without firing
		// the hint again.
		Assert.True(targetLesson.stats.hp == 20 && hint.on == 1);
		Rewired.HostInput.Release("Target");
		Engine.Run(3);
		Assert.False(targetLesson.vulnerable);

		Rewired.HostInput.Hold("Target");
		Engine.Run(3);
		Hit(targetLesson, 100);
		Rewired.HostInput.Release("Target");
		Engine.Run(3);
		Rewired.HostInput.Hold("Target");
		// With the first emperor dead, holding Target and pushing right selects the dodge emperor,
		// which stays invulnerable until a dodge.
		Rewired.HostInput.SetAxis("MoveX", 1f);
		Engine.RunFor(0.3f);
		Assert.True(player.target == dodgeLesson && !dodgeLesson.vulnerable);
		Rewired.HostInput.Press("Crouch");
		Engine.Run(2);
		Assert.Equal(Player.States.dodging, player.state);
		Assert.True(Hit(dodgeLesson, 5) && dodgeLesson.stats.hp == 20);
		Rewired.HostInput.SetAxis("MoveX", 0f);
		Engine.RunFor(0.6f);
		player.SendMessage("DodgeEnd");
		Engine.RunFor(2.5f);
		// It opens to hits 2.5 s after DodgeEnd and has closed again a second later.
		Assert.True(dodgeLesson.vulnerable);
		Engine.RunFor(1f);
		Assert.False(dodgeLesson.vulnerable);
	}

	[Fact]
	public void TrainingStatueIgnitesRaisesItsShieldUntilTargetedTakesOneDamageAHitAndShatters()
	{
		Player player = EnterLevel();
		TrainingStatue statue = MakeEnemy<TrainingStatue>(new Vector3(0f, 0f, 6f), 180f, e =>
		{
			e.gameObject.AddComponent<NavMeshObstacle>();
			e.combatable = e.shieldTutorial = true;
			// Three hp; each hit below takes one point whatever damage it carries.
			e.stats.hp = 3;
			Part(e, "Unlit");
			Part(e, "Lit");
			e.energyShield = Part(e, "Shield");
			e.blendRenderers = new[] { Part(e, "Stone", typeof(MeshRenderer)).GetComponent<Renderer>() };
			e.shatterParent = Part(e, "Shards");
			Part(e.shatterParent.transform, "Shard", typeof(Rigidbody));
		});
		GameObject shield = statue.energyShield, lit = statue.transform.FindChild("Lit").gameObject, unlit = statue.transform.FindChild("Unlit").gameObject;
		Rigidbody shard = statue.shatterParent.GetComponentInChildren<Rigidbody>();

		Engine.Run(2);
		// Unlit, the statue can't be targeted or hit, and its shards stay kinematic.
		Assert.False(statue.targetable || lit.activeSelf || Hit(statue, 5));
		Assert.True(unlit.activeSelf && shard.isKinematic);
		statue.Ignite();
		Engine.RunFor(1f);
		Assert.True(statue.targetable && lit.activeSelf && shield.activeSelf && !unlit.activeSelf && statue.gameObject.layer == 0);
		// Ignition drives the stone renderer's _DRange value up to about 1.
		Assert.True(statue.blendRenderers[0].material.GetFloat("_DRange") >= 0.99f);
		Rewired.HostInput.Hold("Target");
		Engine.Run(3);
		// Targeting drops the shield and moves the statue to the Enemy layer.
		Assert.True(player.target == statue && !shield.activeSelf && statue.gameObject.layer == (int)WardenLayers.Enemy);

		Assert.True(Hit(statue, 5) && statue.stats.hp == 2);
		Hit(statue, 5);
		Hit(statue, 5);
		Assert.True(statue.isDead && shard.transform.parent == null);
		// Shattering frees the shards and switches off the lit part, the obstacle and the
		// animator.
		Assert.False(lit.activeSelf || shard.isKinematic || statue.GetComponent<NavMeshObstacle>().enabled || statue.GetComponent<Animator>().enabled);
	}
}
