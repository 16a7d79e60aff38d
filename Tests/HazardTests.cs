/*
 * Tests of enemy spawning, hazards, projectiles and animator state behaviours, built on
 * CombatLevelTest. That base clears the enemy list and boss bar on construction, and on disposal
 * empties the static registries of enemies, flourish targets, mudmen and potshots before the
 * inherited cleanup. Put assembles an object from components at a local position, and Enemy adds
 * an enemy's controller, animator, agent and a head 1.6 above it. Each test enters the level,
 * builds its pieces inside Engine.Build, runs the engine, and then checks hp, triggers, agent
 * destinations, object counts and what remains.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>What the enemy and boss tests build on: a level entered, and its enemies, parts and hazards.</summary>
public abstract class CombatLevelTest : LevelPlayTest, IDisposable
{
	protected CombatLevelTest()
	{
		EnemyScript.enemies.Clear();
		BossHealthBar.Deactivate();
	}

	/// <summary>Empties the registries the test's objects joined, as unloading their scene would (the engine's reset sends no OnDisable).</summary>
	void IDisposable.Dispose()
	{
		EnemyScript.enemies.Clear();
		FlourishTarget.flourishTargets.Clear();
		Mudman.mudmen.Clear();
		PotshotScript.potshots.Clear();
		Dispose();
	}

	/// <summary>A new object at the (local) point holding the given components, then T.</summary>
	protected static T Put<T>(string name, Vector3 at, Component parent = null, params Type[] with) where T : Component
	{
		// T is appended after with, so the extra components are added first.
		GameObject go = global::Make.Object(parent ? parent.transform : null, name, with.Concat(new[] { typeof(T) }).ToArray());
		go.transform.localPosition = at;
		return go.GetComponent<T>();
	}

	/// <summary>An enemy as a level holds it (see Resources/Enemy-Mudsquirt): on layer 11, with its controller, animator, agent and head.</summary>
	protected static T Enemy<T>(string name, Vector3 at) where T : EnemyScript
	{
		T enemy = Put<T>(name, at, null, typeof(CharacterController), typeof(Animator), typeof(NavMeshAgent));
		enemy.gameObject.layer = (int)WardenLayers.Enemy;
		enemy.GetComponent<CharacterController>().center = Vector3.up;
		Put<WHeadHeight>("Head", Vector3.up * 1.6f, enemy);
		return enemy;
	}

	/// <summary>
	/// The name must match exactly, so prefab copies are counted as Name(Clone).
	/// </summary>
	protected static int Count(string name)
	{
		return Engine.LiveObjects().Count(go => go.name == name);
	}
}

/// <summary>Spawners, ambushes and traps that bring in, drive and clear a level's enemies.</summary>
public class EnemyTrapTests : CombatLevelTest
{
	[Fact]
	public void TrapsSpawnRevealAdvanceAndClearEnemies()
	{
		EnterLevel();
		// The beetle is built as an asset, so the spawner's copies are named Beetle(Clone).
		RhinoBeetleScript prefab = Engine.BuildAsset(() => Enemy<RhinoBeetleScript>("Beetle", Vector3.zero));
		EnemySpawner spawner = null;
		ActivateEnemies ambush = null;
		EnemyProceedTrap proceed = null;
		Engine.Build(() =>
		{
			spawner = Put<EnemySpawner>("Spawner", new Vector3(40f, 0f, 40f));
			spawner.prefabs = new[] { prefab };
			// At most two are alive at once and three in total, spawned one second apart, with the
			// first spawned at once.
			spawner.maxConcurrentEnemies = 2;
			spawner.enemySpawnLimit = 3;
			spawner.delayBetweenSpawns = 1f;
			spawner.spawnFirstInstantly = true;
			spawner.triggerAnim = "Emerge";
			ambush = Put<ActivateEnemies>("Ambush", Vector3.zero);
			// ActivateEnemies keeps its enemies inactive until it is activated, as the first
			// assertion checks.
			ambush.enemies = new[] { Enemy<RhinoBeetleScript>("Ambusher", new Vector3(0f, 0f, 8f)) };
			ambush.targetPlayer = true;
			ambush.animTriggerOnActivate = "Leap";
			WaypointSet route = Put<WaypointSet>("Route", Vector3.zero);
			Put<PatrolWaypoint>("Gate", new Vector3(-40f, 0f, 40f), route).waitForProceed = true;
			Put<PatrolWaypoint>("Yard", new Vector3(-40f, 0f, 60f), route);
			proceed = Put<EnemyProceedTrap>("Proceed", Vector3.zero);
			// The guard starts just short of the gate and, like the walker Denizen, follows this
			// route. Proceeding should send both on toward the yard.
			proceed.enemies = new EnemyScript[] { Enemy<RhinoBeetleScript>("Guard", new Vector3(-40f, 0f, 39f)) };
			global::Make.Field(proceed.enemies[0], "navInfo", new EnemyScript.NavInfo { waypointSets = new[] { route } });
			proceed.denizens = new[] { Put<Denizen>("Walker", Vector3.zero) };
			proceed.denizens[0].waypointSet = route;
		});
		EnemyScript ambusher = ambush.enemies[0], guard = proceed.enemies[0];
		Func<EnemyScript> spawned = () => Engine.LiveObjects().First(go => go.name == "Beetle(Clone)").GetComponent<EnemyScript>();
		Engine.RunFor(1f);
		Assert.False(ambusher.gameObject.activeSelf);

		spawner.Activate();
		ambush.Activate();
		proceed.Activate();
		Engine.RunFor(2.5f);
		// Two copies exist within 2.5 s: the first at once, the second after one second, and the
		// cap of two holds back the third.
		Assert.Equal(2, Count("Beetle(Clone)"));
		Assert.True(spawned().GetComponent<Animator>().IsTriggerSet("Emerge"));
		Assert.Same(Player.instance, ambusher.target);
		Assert.True(ambusher.GetComponent<Animator>().IsTriggerSet("Leap"));
		Vector3 yard = GameObject.Find("Yard").transform.position;
		Assert.Equal(yard, guard.GetComponent<NavMeshAgent>().destination);
		Assert.Equal(yard, proceed.denizens[0].GetComponent<NavMeshAgent>().destination);

		// Killing one frees a slot. The third copy then reaches the limit of three, after which
		// the spawner deactivates.
		spawned().Hurt(99, DamageTypes.smash, Vector3.zero);
		Engine.RunFor(2.5f);
		Assert.Equal(3, Count("Beetle(Clone)"));
		Assert.False(spawner.activated);
		// DisableAllEnemiesTrap empties the registry and deactivates both the guard and the
		// ambusher.
		Make<DisableAllEnemiesTrap>("Clear").Activate();
		Assert.Empty(EnemyScript.enemies);
		Assert.False(guard.gameObject.activeSelf || ambusher.gameObject.activeSelf);
	}
}

/// <summary>Hazards and projectiles that hurt, knock back, poison and void what they touch.</summary>
public class HazardTests : CombatLevelTest
{
	/// <summary>A solid box holding T, half a unit across when it stands on the ground.</summary>
	static T Solid<T>(string name, Vector3 at, params Type[] with) where T : Component
	{
		T solid = Put<T>(name, at, null, with.Concat(new[] { typeof(BoxCollider) }).ToArray());
		// Half-scaled when placed below y = 0.5, otherwise full size.
		solid.transform.localScale = Vector3.one * (at.y < 0.5f ? 0.5f : 1f);
		return solid;
	}

	[Fact]
	public void ZonesHurtKnockBackPoisonAndVoid()
	{
		Player player = EnterLevel();
		float full = Player.hp;
		HurtZone spikes = null;
		HurtableBlock shell = null;
		RhinoBeetleScript beetle = null;
		Engine.Build(() =>
		{
			spikes = Zone<HurtZone>("Spikes", 0f, 2f);
			// The chained assignment sets both flags true, so the spikes stop hurting the player
			// after one hit.
			spikes.disableAfterPlayerHit = spikes.GetComponent<Rigidbody>().isKinematic = true;
			HurtZone blades = Zone<HurtZone>("Blades", 30f, 4f);
			blades.damage = -1;
			blades.alwaysKnockBack = blades.GetComponent<Rigidbody>().isKinematic = true;
			blades.hitEnemies = false;
			shell = Solid<HurtableBlock>("Shell", new Vector3(0f, 1f, 30f));
			shell.gameObject.layer = (int)WardenLayers.EnemyBlock;
			beetle = Enemy<RhinoBeetleScript>("Beetle", new Vector3(0f, 0f, 31f));
			beetle.stats.flysBackOnHurt = true;
		});
		// Three frames in, the player has lost 10 to the spikes. The beetle next to the blades
		// starts a flyback with hp still 25, and the shell records no damage.
		Engine.Run(3);
		Assert.Equal(full - 10f, Player.hp);
		Assert.True(beetle.GetComponent<Animator>().IsTriggerSet("BeginFlyback") && beetle.stats.hp == 25);
		Assert.Equal(0, shell.damage);
		// Moving the spikes away and back makes a second contact, which costs nothing, so hp stays
		// 10 below full.
		spikes.transform.position += Vector3.back * 10f;
		Engine.RunFor(1.5f);
		spikes.transform.position += Vector3.forward * 10f;
		Engine.Run(3);
		Assert.Equal(full - 10f, Player.hp);

		Engine.Build(() => Zone<PoisonZone>("Bog", 0f, 2f).damage = 8);
		// The bog's damage of 8 takes a further 24 from the player within 2.5 s, three times its
		// damage.
		Engine.RunFor(2.5f);
		Assert.Equal(full - 34f, Player.hp);

		GameObject.Find("Bog").SetActive(false);
		DestructibleProp vase = null;
		Engine.Build(() =>
		{
			Zone<VoidZone>("Pit", 0f, 2f).breakDestructibles = true;
			vase = Solid<DestructibleProp>("Vase", new Vector3(0.8f, 0.25f, 0f), typeof(Rigidbody));
			vase.tag = "Entities/Breakable";
			vase.GetComponent<Rigidbody>().isKinematic = true;
			vase.brokenPrefab = new GameObject("Shards");
		});
		// The pit leaves the player inactive and breaks the vase beside it into a Shards copy.
		// After 4.5 s the player stands again with hp unchanged.
		Engine.Run(3);
		Assert.Equal(Player.States.inactive, player.state);
		Assert.True(vase == null && GameObject.Find("Shards(Clone)") != null);
		Engine.RunFor(4.5f);
		Assert.Equal(Player.States.standing, player.state);
		Assert.Equal(full - 34f, Player.hp);
		Engine.Build(() => Zone<VoidZone>("Chasm", 10f, 2f).killPlayer = true);
		// With killPlayer set, entering the chasm takes hp to 0.
		player.Teleport(new Vector3(0f, 0f, 10f));
		Engine.Run(3);
		Assert.Equal(0f, Player.hp);
	}

	[Fact]
	public void ProjectilesHurtWhatTheyStrike()
	{
		Player player = EnterLevel();
		float full = Player.hp;
		// Dart and mortar are assets, so their shots appear as clones.
		Dart dart = Engine.BuildAsset(() => Put<Dart>("Dart", Vector3.zero, null, typeof(SphereCollider), typeof(Rigidbody)));
		dart.GetComponent<Collider>().isTrigger = true;
		PotshotMortar mortar = Engine.BuildAsset(() => Put<PotshotMortar>("Mortar", Vector3.zero, null, typeof(SphereCollider), typeof(Rigidbody), typeof(MeshRenderer)));
		DartTrap[] blowpipes = null;
		PotshotScript potshot = null;
		RhinoBeetleScript grunt = null, kin = null;
		HurtableBlock crate = null;
		Engine.Build(() =>
		{
			blowpipes = new[] { new Vector3(0f, 1.2f, -6f), new Vector3(20f, 1.2f, 0f) }.Select(at => Put<DartTrap>("Blowpipe", at, null, typeof(SolriVia.SoapboxManager))).ToArray();
			blowpipes[0].dartPrefab = blowpipes[1].dartPrefab = dart;
			Solid<BoxCollider>("Wall", new Vector3(20f, 1f, 5f));
			potshot = Enemy<PotshotScript>("Potshot", new Vector3(0f, 0f, 8f));
			potshot.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
			potshot.projectilePrefab = mortar;
			grunt = Enemy<RhinoBeetleScript>("BeetleGrunt", new Vector3(30f, 0f, 0f));
			kin = Enemy<RhinoBeetleScript>("BeetleGrunt (2)", new Vector3(30f, 0f, 1.8f));
			NaturalWeapon horn = Put<NaturalWeapon>("Horn", new Vector3(0f, 1f, 0.8f), grunt, typeof(BoxCollider));
			horn.dontHitOwnKind = horn.GetComponent<Collider>().isTrigger = horn.GetComponent<Rigidbody>().isKinematic = true;
			crate = Solid<HurtableBlock>("Crate", new Vector3(30.8f, 1f, 1f));
		});
		Engine.Run(3);

		// SpitMortar costs the player 5 within 1.5 s.
		potshot.SendMessage("SpitMortar");
		Engine.RunFor(1.5f);
		Assert.Equal(full - 5f, Player.hp);
		// The acorn is loaded from Resources. Init hands it the grunt's head and the grunt, and
		// Shoot aims it at the player's head, costing 10 more.
		AcornBullet acorn = Object.Instantiate(Resources.Load<GameObject>("AcornBullet")).GetComponent<AcornBullet>();
		acorn.Init(grunt.head.transform, grunt);
		Engine.RunFor(1f);
		acorn.Shoot(player.head.pos);
		Engine.RunFor(3f);
		Assert.Equal(full - 15f, Player.hp);
		// Once the horn is enabled, the crate takes 10. dontHitOwnKind leaves the kin standing in
		// front, and the grunt itself, both at hp 25.
		grunt.SendMessage("EnableWeapon");
		Engine.Run(3);
		Assert.Equal(10, crate.damage);
		Assert.True(kin.stats.hp == 25 && grunt.stats.hp == 25);

		// With both blowpipes fired, the player loses 16 more within 0.5 s. One dart remains, with
		// its collider off.
		foreach (DartTrap blowpipe in blowpipes)
			blowpipe.Activate();
		Engine.RunFor(0.5f);
		Assert.Equal(full - 31f, Player.hp);
		Assert.Equal(1, Count("Dart(Clone)"));
		Assert.False(GameObject.Find("Dart(Clone)").GetComponent<Collider>().enabled);
		// A bolt placed at the player's head is gone within three frames, leaving a WaveAttack
		// object.
		BallistaShotScript bolt = Put<BallistaShotScript>("Bolt", player.head.pos, null, typeof(SphereCollider), typeof(Rigidbody));
		bolt.GetComponent<Collider>().isTrigger = true;
		Engine.Run(3);
		Assert.True(bolt == null && GameObject.Find("WaveAttack") != null);
	}
}

/// <summary>Enemy behaviours of animator states: looking for the player, closing in and shaking the camera.</summary>
public class EnemyStateBehaviourTests : CombatLevelTest
{
	[Fact]
	public void SleeperWakesToThePlayerInSightAndLumbersAtThem()
	{
		EnterLevel();
		Mudman mudman = null;
		Engine.Build(() =>
		{
			mudman = Enemy<Mudman>("Mudman", new Vector3(0f, 0f, 25f));
			mudman.gameObject.AddComponent<SolriVia.SoapboxManager>();
			// A new TargetingGroups with mudmen false replaces the private field.
			global::Make.Field(mudman, "targetGroups", new EnemyScript.TargetingGroups { mudmen = false });
		});
		Animator anim = mudman.GetComponent<Animator>();
		// Behaviours are attached to named animator states, and they run while that state plays.
		SMB_LookForTarget look = Engine.AddStateBehaviour<SMB_LookForTarget>(anim, "Sleep");
		look.sightRange = 20f;
		look.setTriggerOnFind = "Roar";
		Engine.AddStateBehaviour<SMB_MoveTowardsTarget>(anim, "Lumber");
		Engine.AddStateBehaviour<SMB_ShakeCam>(anim, "Lumber").onEnter = true;
		Transform cam = Camera.main.transform;

		anim.Play("Sleep");
		// At z = 25, beyond the sight range of 20, the mudman finds nothing in a second. Moved to
		// z = 15, it targets the player within two frames and sets Roar.
		Engine.RunFor(1f);
		Assert.Null(mudman.target);
		mudman.transform.position = new Vector3(0f, 0f, 15f);
		Engine.Run(2);
		Assert.Same(Player.instance, mudman.target);
		Assert.True(anim.IsTriggerSet("Roar"));

		anim.Play("Lumber");
		// Entering Lumber shakes the camera. After a second the agent heads for the player and the
		// mudman has moved below z = 13. Switching to Idle stops both the movement and the shake.
		Engine.Run(2);
		Assert.NotEqual(Vector3.zero, cam.localPosition);
		Engine.RunFor(1f);
		Assert.Equal(Player.instance.pos, mudman.GetComponent<NavMeshAgent>().destination);
		Assert.True(mudman.pos.z < 13f);
		anim.Play("Idle");
		Engine.Run(2);
		float z = mudman.pos.z;
		Engine.RunFor(0.5f);
		Assert.Equal(z, mudman.pos.z);
		Assert.Equal(Vector3.zero, cam.localPosition);
	}
}
