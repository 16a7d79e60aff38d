/*
 * Exercises the shared enemy AI inside a loaded level. EnemyTest resets the pause flag and the
 * static enemy and stat registries, then MakeEnemy assembles the components and child parts that a
 * prefab would hold, inside Engine.Build. Each test advances the engine by seconds or by frames
 * and checks targets, positions, animator triggers and stats. Where an animation event or a
 * private member would drive the AI, the test calls it by message or by reflection. Hit and
 * HurtTrap are the two routes by which damage reaches an enemy.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using SolriVia;
using Xunit;

/// <summary>Enemies as a level holds them, in a level scene with its player, camera and HUD.</summary>
public abstract class EnemyTest : LevelPlayTest
{
	protected EnemyTest()
	{
		// Static state outlives each test, so earlier enemies and stat counts would otherwise leak
		// into checks such as EnemiesKilled or registry membership.
		CamRig.gamePaused = false;
		EnemyScript.enemies.Clear();
		CheevoManager.stats.Clear();
	}

	/// <summary>
	/// An enemy as its prefab holds it, woken as a scene's objects are once its inspector values are set: the script, a
	/// CharacterController, Animator, NavMeshAgent and sound cues on the enemy layer, a head at head height and a
	/// skinned body, hunting only the player. It faces the origin unless turned.
	/// </summary>
	protected static T MakeEnemy<T>(Vector3 at, float facing = 180f, Action<T> setup = null, Transform parent = null) where T : EnemyScript
	{
		T enemy = null;
		// The caller's setup runs last inside the build, so its stat changes override the values
		// set here and are in place before the enemy wakes.
		Engine.Build(() =>
		{
			enemy = global::Make.Object(parent, typeof(T).Name, typeof(T), typeof(CharacterController), typeof(Animator), typeof(NavMeshAgent), typeof(SoapboxManager)).GetComponent<T>();
			enemy.gameObject.layer = (int)WardenLayers.Enemy;
			enemy.transform.position = at;
			enemy.transform.rotation = Quaternion.Euler(0f, facing, 0f);
			enemy.GetComponent<CharacterController>().center = Vector3.up;
			// targetGroups is private, so it is read by reflection. Each field of the resulting
			// object is set true only when it is named player, and false otherwise.
			object groups = typeof(EnemyScript).GetField("targetGroups", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(enemy);
			foreach (FieldInfo kind in groups.GetType().GetFields())
				kind.SetValue(groups, kind.Name == "player");
			// The head gives vision an eye height 1.6 above the root; the sight-ray check in the
			// first test compares head positions.
			Part(enemy, "Head", typeof(WHeadHeight)).transform.localPosition = Vector3.up * 1.6f;
			// A SkinnedMeshRenderer in the children is what the death test finds and reads for
			// skin quality and culling.
			Part(enemy, "Body", typeof(SkinnedMeshRenderer));
			if (setup != null)
				setup(enemy);
		});
		return enemy;
	}

	/// <summary>A child object of the owner (or a root object) holding the components.</summary>
	protected static GameObject Part(Component owner, string name, params Type[] components)
	{
		return global::Make.Object(owner ? owner.transform : null, name, components);
	}

	protected static bool Triggered(Component owner, string trigger)
	{
		// The trigger stays set until reset, so a test that expects a second firing clears it with
		// ResetTrigger first.
		return owner.GetComponent<Animator>().IsTriggerSet(trigger);
	}

	/// <summary>A hit from the player's weapon, as it reaches the enemy's Hurt.</summary>
	protected static bool Hit(EnemyScript enemy, int damage, DamageTypes type = DamageTypes.slash)
	{
		// The hit direction is always world forward. Hurt's result reports whether the hit landed,
		// and the death test expects false once the enemy is dead.
		return enemy.Hurt(damage, type, Vector3.forward, true);
	}

	protected static HurtEntityTrap HurtTrap(Component victim, int damage)
	{
		// This is GameTest's Make, which creates a new root object, not the global Make used
		// above. The trap hurts only the victim.
		HurtEntityTrap trap = Make<HurtEntityTrap>("Hurt");
		trap.entities = new[] { victim.transform };
		trap.damage = damage;
		return trap;
	}
}

/// <summary>The common enemy AI (EnemyScript) as every enemy runs it.</summary>
public class EnemyTests : EnemyTest
{
	[Fact]
	public void SeesInItsConePastNoWallHearsTheJumpingPlayerAlertsItsGroupAndWakesAngryWhenHit()
	{
		Player player = EnterLevel();
		Transform group = Make<EnemyGroup>("Group").transform;
		// Back and walled share one EnemyGroup, while listener, deaf and sleeper stand alone. Back
		// faces +z, away from the player at the origin.
		RhinoBeetleScript back = MakeEnemy<RhinoBeetleScript>(new Vector3(0f, 0f, 6f), 0f, null, group);
		RhinoBeetleScript walled = MakeEnemy<RhinoBeetleScript>(new Vector3(-8f, 0f, 0f), 90f, null, group);
		RhinoBeetleScript listener = MakeEnemy<RhinoBeetleScript>(new Vector3(8f, 0f, 0f), 90f, e => e.stats.hearingMultiplyer = 2f);
		RhinoBeetleScript deaf = MakeEnemy<RhinoBeetleScript>(new Vector3(0f, 0f, -8f));
		RhinoBeetleScript sleeper = MakeEnemy<RhinoBeetleScript>(new Vector3(10f, 0f, 10f), 45f);
		GameObject wall = Part(null, "Wall", typeof(BoxCollider));
		wall.layer = (int)WardenLayers.LevelStatic;
		wall.transform.position = new Vector3(-4f, 1.5f, 0f);
		wall.transform.localScale = new Vector3(1f, 3f, 3f);

		Engine.RunFor(1f);
		// After one second nobody has a target: walled faces the player but the wall blocks its
		// view, and back faces away.
		Assert.Null(back.target ?? walled.target);
		// With the wall gone, walled sees the player, and within two frames back takes the same
		// target through the group. Listener faces away, so it stays without one.
		wall.SetActive(false);
		Engine.Run(2);
		Assert.True(walled.target == player && back.target == player && listener.target == null);
		// VisionRayToTarget is private. The cosine above 0.99 requires the ray from back's head to
		// point at the player's head within roughly eight degrees.
		Ray sight = (Ray)typeof(EnemyScript).GetMethod("VisionRayToTarget", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(back, null);
		Assert.True(Vector3.Dot(sight.direction, (player.head.pos - back.head.pos).normalized) > 0.99f);
		// At 8 units, a jump is heard at once by the listener, whose hearing is doubled, but not
		// by deaf at the same distance with normal hearing.
		Press("Jump");
		Assert.True(listener.target == player && deaf.target == null);
		Engine.RunFor(1f);
		// Engaged enemies close in: walled moves from x = -8 past -6.5, and back moves from z = 6
		// below 5.5.
		Assert.True(walled.pos.x > -6.5f && back.pos.z < 5.5f);

		// One point of trap damage takes the sleeper's hp to 24 and sets Flinch. Two frames later
		// it targets the player, even though it never saw them.
		HurtTrap(sleeper, 1).Activate();
		Assert.True(sleeper.stats.hp == 24 && Triggered(sleeper, "Flinch"));
		Engine.Run(2);
		Assert.Same(player, sleeper.target);
	}

	[Fact]
	public void ChasesEngagesAttacksFliesBackWhenHitAndRecoversFromAStun()
	{
		EnterLevel();
		RhinoBeetleScript beetle = MakeEnemy<RhinoBeetleScript>(new Vector3(0f, 0f, 9f), 180f, e =>
		{
			// Fixing both cooldown bounds at one second makes the timing of the second attack
			// predictable.
			e.stats.minAttackCooldown = e.stats.maxAttackCooldown = 1f;
			e.stats.flysBackOnHurt = true;
		});
		NavMeshAgent agent = beetle.GetComponent<NavMeshAgent>();

		Engine.RunFor(2.5f);
		// Starting 9 units out, within 2.5 s the beetle closes to about 5 units and sets Attack.
		Assert.True(Triggered(beetle, "Attack") && beetle.pos.z < 5.05f);
		beetle.GetComponent<Animator>().ResetTrigger("Attack");
		// AttackEnd normally arrives as an animation event. The one-second cooldown keeps Attack
		// clear at 0.5 s and sets it again by 1.1 s.
		beetle.SendMessage("AttackEnd");
		Engine.RunFor(0.5f);
		Assert.False(Triggered(beetle, "Attack"));
		Engine.RunFor(0.6f);
		Assert.True(Triggered(beetle, "Attack"));

		// With flysBackOnHurt set, a hit starts the flyback and leaves the beetle invulnerable
		// until FlybackEnd.
		Assert.True(Hit(beetle, 5) && Triggered(beetle, "BeginFlyback") && !beetle.vulnerable);
		Engine.RunFor(1.5f);
		Assert.True(Triggered(beetle, "EndFlyback") && beetle.pos.z > 8f);
		beetle.SendMessage("FlybackEnd");
		Engine.RunFor(0.5f);
		// Once vulnerable again it resumes the chase, so the agent's velocity points toward the
		// player along -z.
		Assert.True(beetle.vulnerable && agent.velocity.z < 0f);

		// Stun sets its trigger, spawns StunStars and counts one TimesStunned at once. The agent
		// stands still through 4.5 s and moves again by 5.1 s.
		beetle.SendMessage("Stun");
		Assert.True(Triggered(beetle, "Stun") && GameObject.Find("StunStars") && CheevoManager.stats[eStats.TimesStunned] == 1);
		Engine.RunFor(4.5f);
		Assert.Equal(Vector3.zero, agent.velocity);
		Engine.RunFor(0.6f);
		Assert.True(agent.velocity.z < 0f);
	}

	[Fact]
	public void PatrolsItsWaypointsWaitingToProceedAndFiringTheirTraps()
	{
		Player player = EnterLevel();
		// CountingTrap counts its activations in on.
		CountingTrap opened = Make<CountingTrap>("Open"), closed = Make<CountingTrap>("Close");
		WaypointSet route = Make<WaypointSet>("Route");
		PatrolWaypoint gate = Make<PatrolWaypoint>("Gate", route.transform);
		gate.transform.position = new Vector3(30f, 0f, 30f);
		gate.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
		gate.waitForProceed = true;
		gate.minWaitTime = gate.maxWaitTime = 1f;
		gate.activateWhenReached = opened;
		gate.activateWhenLeaving = closed;
		Make<PatrolWaypoint>("Yard", route.transform).transform.position = new Vector3(30f, 0f, 40f);
		RhinoBeetleScript guard = MakeEnemy<RhinoBeetleScript>(new Vector3(30f, 0f, 25f), 0f, e =>
		{
			e.stats.walkSpeed = 5f;
			// Make.Field sets the private navInfo, making this route the guard's only waypoint
			// set.
			global::Make.Field(e, "navInfo", new EnemyScript.NavInfo { waypointSets = new[] { route } });
		});
		EnemyProceedTrap proceed = Make<EnemyProceedTrap>("Proceed");
		proceed.enemies = new EnemyScript[] { guard };

		Engine.RunFor(3f);
		// Starting at z = 25 with walkSpeed 5, the guard reaches the gate at z = 30 within 3 s and
		// turns to the gate's +x facing. It fires opened once and closed not at all.
		Assert.Equal(30f, guard.pos.z, 0);
		Assert.True(guard.fwd.x > 0.999f && opened.on == 1 && closed.on == 0);

		// Proceeding fires the leaving trap within the same call.
		proceed.Activate();
		Assert.Equal(1, closed.on);
		Engine.RunFor(2.2f);
		// By 2.2 s the guard stands near the yard at z = 40 and stays put for 0.6 s. reached
		// records opened's count at that moment.
		float arrived = guard.pos.z;
		int reached = opened.on;
		Engine.RunFor(0.6f);
		Assert.True(arrived > 39.5f && guard.pos.z == arrived);
		Engine.RunFor(3f);
		// The patrol then returns to the gate and fires opened again.
		Assert.True(Mathf.Abs(guard.pos.z - 30f) < 0.5f && opened.on > reached);
		// Patrolling still allows targeting: the player, placed 4 units from the gate, is picked
		// up within two frames.
		player.Teleport(new Vector3(34f, 0f, 30f));
		Engine.Run(2);
		Assert.Same(player, guard.target);
	}

	[Fact]
	public void ResistsDamageByTypeDiesWithDropsAndKillStatsCullsItsSkinAndClearsTheCorpseOffScreen()
	{
		EnterLevel();
		// The coin is built as an asset, so drops appear as Coin(Clone).
		GameObject coin = Engine.BuildAsset(() => Part(null, "Coin", typeof(BoxCollider)));
		RhinoBeetleScript beetle = MakeEnemy<RhinoBeetleScript>(new Vector3(0f, 0f, 20f), 0f, e =>
		{
			e.stats.hp = 10;
			// From hp 10: 5 slash at half deals 2, leaving 8. 9 smash at full deals nothing. 4
			// stab at twice deals 8, which kills.
			e.resistances.slashResistance = DamageResistance.half;
			e.resistances.smashResistance = DamageResistance.full;
			e.resistances.stabResistance = DamageResistance.twice;
			// A drop chance of 100 with a count of 2 gives exactly two active coins on death.
			global::Make.Field(e, "dropInfo", new EnemyScript.DropInfo { droppables = new[] { coin }, dropCount = 2f, dropChance = 100f });
		});
		SkinnedMeshRenderer skin = beetle.GetComponentInChildren<SkinnedMeshRenderer>();

		Engine.RunFor(5.1f);
		// After about five seconds the skin is lowered to two-bone quality.
		Assert.Equal(SkinQuality.Bone2, skin.quality);
		Assert.True(Hit(beetle, 5) && beetle.stats.hp == 8);
		Assert.True(Hit(beetle, 9, DamageTypes.smash) && beetle.stats.hp == 8);
		Assert.True(Hit(beetle, 4, DamageTypes.stab) && beetle.isDead && Triggered(beetle, "Die"));
		Assert.False(EnemyScript.enemies.Contains(beetle) || beetle.targetable || beetle.GetComponent<NavMeshAgent>().enabled || beetle.GetComponent<CharacterController>().enabled);
		Assert.Equal(2, Engine.LiveObjects().Count(o => o.name == "Coin(Clone)" && o.activeSelf));
		Assert.Equal(1, CheevoManager.stats[eStats.EnemiesKilled]);
		Assert.False(Hit(beetle, 4));

		// A DeathSkull appears two seconds after death. The corpse survives 20 s while its skin is
		// enabled, and one frame after the skin is disabled the corpse is deactivated.
		Engine.RunFor(2f);
		Assert.NotNull(GameObject.Find("DeathSkull"));
		Engine.RunFor(18f);
		Assert.True(beetle.gameObject.activeSelf);
		skin.enabled = false;
		Engine.Run(1);
		Assert.False(beetle.gameObject.activeSelf);
	}
}
