using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using SolriVia;
using Xunit;

/// <summary>The bosses' stages, windows and traps, built as their arenas hold them.</summary>
public class BossTests : CombatLevelTest
{
	/// <summary>
	/// Static lists and flags outlive a test, so each test clears them first.
	/// </summary>
	public BossTests()
	{
		MeatFortressEyeStalkScript.eyeStalks.Clear();
		MeatFortressBossScript.playerSeen = MudQueenBossScript.flourished = false;
		LoadLocalizedString.lang = Language.EN;
	}

	/// <summary>A boss in its arena (whose root some bosses turn): its animator, sound cues, collider and heart.</summary>
	static T Boss<T>(string name, float x, int stages = 3, float window = 3f) where T : BaseBossScript
	{
		// The boss sits at the origin of its own arena, and the arena is then moved to (x, 0, 40).
		// Bosses that turn their root turn this arena.
		T boss = Put<T>(name, Vector3.zero, new GameObject(name + "Arena").transform, typeof(Animator), typeof(SoapboxManager), typeof(BoxCollider));
		boss.transform.parent.position = new Vector3(x, 0f, 40f);
		Put<BossHeartScript>("Heart", Vector3.zero, boss, typeof(BoxCollider));
		// Private fields are set by name, so the strings must match the boss script's field names.
		global::Make.Field(boss, "numStages", stages);
		global::Make.Field(boss, "defaultVulnerableTime", window);
		global::Make.Field(boss, "trapOnDefeat", Trap("Defeat"));
		return boss;
	}

	static Transform Part(Component owner, string name, params Type[] with) => Put<Transform>(name, Vector3.zero, owner, with);
	static CountingTrap Trap(string name) => Make<CountingTrap>(name);
	/// <summary>
	/// GameObject.Find takes the first object with this name, so trap names must be unique within a
	/// test.
	/// </summary>
	static int On(string trap) => GameObject.Find(trap).GetComponent<CountingTrap>().on;
	static BossHeartScript Heart(Component boss) => boss.transform.FindChild("Heart").GetComponent<BossHeartScript>();
	static void Hit(IHurtable target, int damage) => target.Hurt(damage, DamageTypes.slash, Vector3.zero);

	/// <summary>Runs frames until the condition holds, failing if it does not within the time.</summary>
	static void RunUntil(Func<bool> done, float seconds = 30f)
	{
		// Allows seconds × 60 frames and stops early once the condition holds. The final assert
		// fails the test if it never does.
		for (int i = 0; i < seconds * 60f && !done(); i++)
			Engine.Run(1);
		Assert.True(done());
	}

	static MeatFortressBossScript Fortress()
	{
		// Two stages over a 100-point heart put the only stage floor at 50.
		MeatFortressBossScript boss = Boss<MeatFortressBossScript>("MeatFortress", 0f, 2);
		global::Make.Field(boss, "maxHeartHealth", 100);
		boss.smashWeapon = Part(boss, "SmashWeapon");
		boss.colSleep = Part(boss, "ColSleep");
		boss.colCrash = Part(boss, "ColCrash");
		boss.colFlying = Part(boss, "ColFlying");
		boss.potControlTrap = Trap("PotControl");
		boss.stageEndTraps = new Trap[] { Trap("Stage1"), Trap("Stage2") };
		boss.trapOnAggro = Trap("Aggro");
		return boss;
	}

	/// <summary>A staged boss wakes at the first heart hit, loses heart only to its stage's floor, and is defeated.</summary>
	[Fact]
	public void HeartWakesTheBossAndLosesHealthStageByStage()
	{
		EnterLevel();
		MeatFortressBossScript boss = null;
		BossHealthBarTrap bar = null;
		Engine.Build(() =>
		{
			boss = Fortress();
			global::Make.Field(boss, "bossName", "Meat Fortress");
			global::Make.Field(boss, "bossSubtitle", new TextAsset("Subtitle", "<String EN=\"Lord of the Larder\"/>"));
			bar = Make<BossHealthBarTrap>("Bar");
			bar.boss = boss;
			bar.enemy = Enemy<RhinoBeetleScript>("Grunt", new Vector3(30f, 0f, 0f));
		});
		BossHeartScript heart = Heart(boss);
		Engine.Run(1);

		// Magical damage is refused: Hurt returns false and nothing changes.
		Assert.False(heart.Hurt(30, DamageTypes.magical, Vector3.zero));
		// The first slash hit only wakes the boss (the Aggro trap fires) and leaves hpFraction at
		// 1.
		Hit(heart, 30);
		Assert.Equal(1, On("Aggro"));
		Assert.Equal(1f, boss.hpFraction);
		boss.SendMessage("ShowName");
		Assert.Equal("Meat Fortress", BossNameDisplay.shownName);
		Assert.Equal("Lord of the Larder", BossNameDisplay.shownSubtitle);
		bar.Activate();
		Assert.Same(boss, BossHealthBar.boss);
		UnityEngine.UI.Image hpBar = GameObject.Find("BossHealthBar").GetComponent<UnityEngine.UI.Image>();

		boss.SendMessage("Woken");
		RunUntil(() => On("PotControl") == 1);
		Engine.RunFor(1.5f);
		// 80 damage stops at the stage floor of 50 out of 100, so the fraction is 0.5.
		Hit(heart, 80);
		Assert.Equal(0.5f, boss.hpFraction);
		RunUntil(() => On("PotControl") == 2);
		Assert.True(hpBar.enabled && hpBar.fillAmount == 0.5f);
		Assert.True(On("Stage1") == 1 && On("Stage2") == 1);
		Engine.RunFor(1.5f);
		Hit(heart, 80);
		// The second 80 takes the last 50 points, firing the defeat trap once and setting the Die
		// trigger.
		Engine.Run(2);
		Assert.Equal(0f, boss.hpFraction);
		Assert.Equal(1, On("Defeat"));
		Assert.True(boss.GetComponent<Animator>().IsTriggerSet("Die"));
		// With enableBar off, Activate clears the shown boss and the bar hides on the next frame.
		bar.enableBar = false;
		bar.Activate();
		Assert.Null(BossHealthBar.boss);
		Engine.Run(1);
		Assert.False(hpBar.enabled);
	}

	/// <summary>Killing every eye stalk crashes the Meat Fortress for a heart window; missing it revives the stalks.</summary>
	[Fact]
	public void KilledEyeStalksOpenTheFortressHeartUntilTheyRevive()
	{
		Player player = EnterLevel();
		MeatFortressBossScript boss = null;
		MeatFortressEyeStalkScript[] eyes = null;
		Engine.Build(() =>
		{
			boss = Fortress();
			// Two stalks stand at x 30, at z 20 and z 40, well away from the player at the origin.
			eyes = new[] { 20f, 40f }.Select(z => Put<MeatFortressEyeStalkScript>("EyeStalk", new Vector3(30f, 3f, z), null, typeof(Animator), typeof(BoxCollider), typeof(SoapboxManager))).ToArray();
			foreach (MeatFortressEyeStalkScript eye in eyes)
			{
				eye.rotBone = Part(eye, "Bone");
				Part(eye.rotBone, "Beam", typeof(LineRenderer));
				Part(eye.rotBone, "Spotlight", typeof(Light));
			}
		});
		Animator anim = boss.GetComponent<Animator>();
		Engine.Run(1);
		boss.SendMessage("Woken");
		Engine.RunFor(2f);
		// No attack starts before any stalk has died.
		Assert.False(anim.IsTriggerSet("Attack"));

		Assert.False(eyes[0].Hurt(10, DamageTypes.magical, Vector3.zero));
		Hit(eyes[0], 10);
		Engine.RunFor(1f);
		// One dead stalk disables its collider and sets Attack. The heart opens (PotControl) only
		// when both are dead.
		Assert.True(eyes[0].dead && !eyes[0].GetComponent<Collider>().enabled);
		Assert.True(anim.IsTriggerSet("Attack"));
		Assert.Equal(0, On("PotControl"));
		Hit(eyes[1], 10);
		RunUntil(() => On("PotControl") == 1);
		Assert.True(anim.IsTriggerSet("Crash") && boss.colCrash.gameObject.activeSelf && !boss.smashWeapon.gameObject.activeSelf);

		// After the crash window the stalks revive with colliders back on. PotControl gets one
		// deactivation, and Stage2 never fires since the heart was not hit.
		RunUntil(() => !eyes[0].dead);
		Assert.True(!eyes[1].dead && eyes[1].GetComponent<Collider>().enabled);
		Assert.Equal(1, GameObject.Find("PotControl").GetComponent<CountingTrap>().off);
		Assert.Equal(0, On("Stage2"));

		// With the player at (30, 0, 30), near the stalks, a stalk drops its collider. Back at the
		// origin, both colliders return within 2.1 s.
		player.Teleport(new Vector3(30f, 0f, 30f));
		RunUntil(() => eyes.Any(e => !e.GetComponent<Collider>().enabled));
		player.Teleport(Vector3.zero);
		Engine.RunFor(2.1f);
		Assert.True(eyes.All(e => e.GetComponent<Collider>().enabled));
		// A stalk killed while the other has its collider off stays dead.
		Hit(eyes[0], 10);
		player.Teleport(new Vector3(30f, 0f, 30f));
		RunUntil(() => !eyes[1].GetComponent<Collider>().enabled);
		Engine.RunFor(2.1f);
		Assert.True(eyes[0].dead);
	}

	/// <summary>Weak-spot hits interrupt the Automaton's attacks and, once spent, open its hearts; it dies and falls apart.</summary>
	[Fact]
	public void WeakSpotHitsInterruptTheAutomatonAndExposeItsHearts()
	{
		Player player = EnterLevel();
		MeretianAutomatonBossScript bot = null;
		BossWeakSpotScript eye = null;
		Engine.Build(() =>
		{
			// One stage, so the 75-point kill hit below ends the fight.
			bot = Boss<MeretianAutomatonBossScript>("Automaton", 0f, 1);
			bot.fireBreathPS = Part(bot, "FireBreath", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
			bot.sparksPS = Part(bot, "Sparks", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
			bot.fireWep = Part(bot, "FireWeapon", typeof(BoxCollider), typeof(NaturalWeapon)).GetComponent<NaturalWeapon>();
			bot.swordWep = Part(bot, "Sword", typeof(BoxCollider), typeof(NaturalWeapon)).GetComponent<NaturalWeapon>();
			bot.fireConveyor = Part(bot, "FireConveyor");
			bot.swordTrail = Part(bot, "Trail", typeof(MeleeWeaponTrail)).GetComponent<MeleeWeaponTrail>();
			Part(bot, "FireLight", typeof(Light));
			bot.bossHurtTrap = Trap("BossHurt");
			bot.shatterCrystalTrap = Trap("Shatter");
			// The plate starts 6 m up under the boss. FallApart must unparent it and launch it
			// upwards.
			bot.bossCrumplePieces = new[] { Put<Transform>("Plate", Vector3.up * 6f, bot, typeof(BoxCollider)) };
			eye = Put<BossWeakSpotScript>("Eye", Vector3.zero, bot, typeof(BoxCollider));
			eye.trapOnHit = Trap("EyeHit");
		});
		Animator anim = bot.GetComponent<Animator>();
		BossHeartScript heart = Heart(bot);
		Engine.Run(1);
		// As with every boss here, the first heart hit only wakes it.
		Hit(heart, 10);
		bot.SendMessage("Woken");

		RunUntil(() => bot.fireWep.GetComponent<Collider>().enabled);
		Assert.True(anim.GetBool("FireBreath"));
		// A weak-spot hit during fire breath clears the FireBreath bool, turns the weapon collider
		// off and sets Flinch.
		eye.Hurt(1, DamageTypes.magical, Vector3.zero);
		Engine.Run(2);
		Assert.False(anim.GetBool("FireBreath") || bot.fireWep.GetComponent<Collider>().enabled);
		Assert.True(anim.IsTriggerSet("Flinch") && On("EyeHit") == 1);
		Engine.RunFor(2f);
		Assert.False(anim.GetBool("Vulnerable"));
		// A single weak-spot hit only interrupts. The next one opens the vulnerable window and
		// shows the heart.
		Hit(eye, 1);
		RunUntil(() => anim.GetBool("Vulnerable"));
		Assert.True(heart.gameObject.activeSelf);

		player.Teleport(new Vector3(0f, 0f, 30f));
		// The player is moved 30 m away before the killing hit.
		Hit(heart, 75);
		Engine.Run(2);
		Assert.False(heart.gameObject.activeSelf);
		Assert.True(On("BossHurt") == 1 && On("Defeat") == 1);
		bot.SendMessage("ShatterCrystal");
		bot.SendMessage("FallApart");
		Engine.Run(2);
		Assert.Equal(1, On("Shatter"));
		Assert.Null(bot.bossCrumplePieces[0].parent);
		Assert.True(bot.bossCrumplePieces[0].GetComponent<Rigidbody>().velocity.y > 0f);
	}

	/// <summary>The Mud Queen spits and slams; channelled through a grown bulb, she chains slams until her heart's stage is spent.</summary>
	[Fact]
	public void ChannelledBulbsChainTheMudQueensSlamsIntoTheNextStage()
	{
		Player player = EnterLevel();
		MudQueenBossScript queen = null;
		MudBossFlourishTarget left = null, right = null;
		Engine.Build(() =>
		{
			// Default of 3 stages and a 3 s window.
			queen = Boss<MudQueenBossScript>("MudQueen", 0f);
			queen.transform.parent.position = new Vector3(0f, 0f, 30f);
			// The arena is moved to z 30 and the queen is turned 180°, so she faces the player at
			// the origin.
			queen.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
			Part(queen, "RollWeapon", typeof(BoxCollider), typeof(NaturalWeapon)).GetComponent<Rigidbody>().isKinematic = true;
			queen.locators = new MudQueenBossScript.Locators { lHand = Part(queen, "LHand"), rHand = Part(queen, "RHand"), head = Put<Transform>("Head", Vector3.up * 5f, queen) };
			queen.leftBulbChanneled = Trap("LeftChannelled");
			queen.leftBulbGrow = Trap("LeftGrow");
			queen.leftBulbShrink = Trap("LeftShrink");
			queen.rightBulbChanneled = Trap("RightChannelled");
			queen.rightBulbGrow = Trap("RightGrow");
			queen.rightBulbShrink = Trap("RightShrink");
			// The disabled RightGrow trap is expected to stay unfired.
			queen.rightBulbGrow.enabled = false;
			left = Put<MudBossFlourishTarget>("LeftBulb", Vector3.zero);
			right = Put<MudBossFlourishTarget>("RightBulb", Vector3.zero);
			left.myQueen = right.myQueen = queen;
			right.myLocator = MudBossFlourishTarget.locatorPosition.right;
		});
		Animator anim = queen.GetComponent<Animator>();
		BossHeartScript heart = Heart(queen);
		Engine.Run(1);
		Hit(heart, 10);
		queen.SendMessage("IntroEnd");
		queen.SendMessage("SpitCallback");
		Engine.RunFor(1.5f);
		// One spit makes 7 mud balls, and at least one lands within 1.5 m of the player.
		Assert.Equal(7, Count("MudBall(Clone)"));
		Assert.Contains(Engine.LiveObjects(), go => go.name == "MudBall(Clone)" && Vector3.Distance(go.transform.position.Flat(), player.pos.Flat()) < 1.5f);

		RunUntil(() => heart.gameObject.activeSelf);
		queen.SendMessage("LeftHandAttack");
		// This channel comes before any flourish; the test checks later that it triggered nothing.
		right.Channel();
		Assert.False(MudQueenBossScript.flourished);
		Hit(heart, 30);
		Assert.True(anim.IsTriggerSet("Flinch"));
		// A 75-point heart over 3 stages has floors at 50 and 25. The 30 hit is cut at the first
		// floor: 50/75.
		Assert.Equal(50f / 75f, queen.hpFraction);
		RunUntil(() =>
		{
			// The left bulb is channelled every frame until the queen curls, within 13 s.
			left.Channel();
			return anim.IsTriggerSet("Curl");
		}, 13f);
		// Only the left bulb grew and was channelled. The earlier right channel left no trace.
		Assert.True(On("LeftGrow") == 1 && On("LeftChannelled") == 1 && On("RightChannelled") == 0);
		Assert.False(heart.gameObject.activeSelf);
		Assert.True(queen.transform.FindChild("RollWeapon").GetComponent<Collider>().enabled);
		queen.SendMessage("HideBulbs");
		Assert.True(On("LeftShrink") == 1 && On("RightShrink") == 0);
		// The roll weapon stays live through the slam chain, which is allowed up to 40 s.
		RunUntil(() => !queen.transform.FindChild("RollWeapon").GetComponent<Collider>().enabled, 40f);
		Engine.RunFor(3.1f);
		Assert.True(anim.IsTriggerSet("Default"));
	}

	/// <summary>The boss hit first is picked; broken crystals regrow, and breaking them all opens its stage's window.</summary>
	[Fact]
	public void BrokenCrystalsOpenThePickedFinalBossForItsStageWindow()
	{
		EnterLevel();
		GameObject ring = Engine.BuildAsset(() =>
		{
			GameObject crystals = new GameObject("Crystals");
			foreach (float x in new[] { -10f, 10f })
			{
				// A crystal on each side, at x −10 and x 10. The StageOne InstantiateTrap spawns
				// this ring as a clone.
				FinalFightCrystal crystal = Put<FinalFightCrystal>("Crystal", new Vector3(x, 1f, 0f), crystals.transform, typeof(BoxCollider), typeof(SoapboxManager));
				crystal.completeCrystal = Part(crystal, "Whole");
				crystal.debrisCrystal = Part(crystal, "Debris");
				crystal.targetObject = Part(crystal, "Target");
				crystal.breakSoundObject = Part(crystal, "BreakSound").gameObject;
			}
			return crystals;
		});
		FinalEmperorBossScript emperor = null;
		FinalNyonaBossScript nyona = null;
		Engine.Build(() =>
		{
			// The emperor has 3 stages and a 4 s vulnerable window, and is placed at x −10.
			emperor = Boss<FinalEmperorBossScript>("Emperor", -10f, 3, 4f);
			emperor.gameObject.AddComponent<NavMeshAgent>();
			emperor.eggShield = Part(emperor, "EggShield", typeof(MeshRenderer), typeof(BoxCollider)).gameObject;
			emperor.laserFlareHand = Part(emperor, "FlareHand").gameObject;
			emperor.laserFlareNyona = Part(emperor, "FlareNyona").gameObject;
			emperor.handLoc = Part(emperor, "Hand");
			emperor.stageOneActivate = Make<InstantiateTrap>("StageOne");
			((InstantiateTrap)emperor.stageOneActivate).toSpawnObject = ring;
			emperor.stageTwoActivate = Trap("StageTwo");
			emperor.stageThreeActivate = Trap("StageThree");
			emperor.nowVulnerableTrap = Trap("NowVulnerable");
			emperor.trapOnStageAdvance = Trap("StageAdvance");
			nyona = Boss<FinalNyonaBossScript>("Nyona", 10f);
			nyona.shootLoc = Part(nyona, "Shoot");
			nyona.rootLoc = Part(nyona, "Root");
			nyona.chargeUpFlare = Part(nyona, "ChargeUp");
			nyona.vulnerableColliders = Part(nyona, "VulnerableColliders");
			// An empty array, so Nyona has no swoop colliders to toggle.
			nyona.swoopColliders = new Transform[0];
		});
		BossHeartScript heart = Heart(emperor);
		Engine.Run(1);

		Hit(heart, 10);
		Engine.Run(1);
		// Hitting the emperor's heart first makes him the pick. The stage advances once and both
		// hearts close.
		Assert.Equal(BaseFinalBossScript.FinalBossPick.emperor, BaseFinalBossScript.pick);
		Assert.Equal(1, On("StageAdvance"));
		Assert.False(heart.gameObject.activeSelf || Heart(nyona).gameObject.activeSelf);
		// The spawned ring's crystals are collected from the live objects.
		FinalFightCrystal[] first = Engine.LiveObjects().Select(go => go.GetComponent<FinalFightCrystal>()).Where(c => c).ToArray();
		Hit(first[0], 30);
		Engine.Run(1);
		Assert.False(first[0].completeCrystal.gameObject.activeSelf || first[0].targetObject.gameObject.activeSelf);
		// A broken crystal hides its whole mesh and target, then regrows within 10.5 s.
		Engine.RunFor(10.5f);
		Assert.True(first[0].completeCrystal.gameObject.activeSelf);

		Hit(first[0], 30);
		Hit(first[1], 30);
		Engine.RunFor(1.5f);
		// Breaking both crystals opens the heart and fires NowVulnerable once.
		Assert.True(heart.gameObject.activeSelf && On("NowVulnerable") == 1);
		Engine.RunFor(1f);
		Assert.False(heart.gameObject.activeSelf);
		// A second ring is expected, while the stage counter stays at 1.
		Assert.Equal(2, Count("Crystals(Clone)"));
		Assert.Equal(1, On("StageAdvance"));
	}

	/// <summary>The plant turret fires 100-bullet bursts at a player beyond 20 m, faster each time it is activated.</summary>
	[Fact]
	public void PlantTurretFiresBurstsThatActivationQuickens()
	{
		Player player = EnterLevel();
		HurtableBlock hedge = null;
		PlantBoss quick = null;
		Engine.Build(() =>
		{
			foreach (string bullet in new[] { "Pod", "Seed" })
			{
				// The pod turret is at x −3 and the seed turret at x 3, both 15 m ahead. quick
				// ends up as the seed turret.
				PlantBoss turret = Put<PlantBoss>(bullet + "Plant", new Vector3(bullet == "Pod" ? -3f : 3f, 2f, 15f));
				turret.bossBulletPrefab = Engine.BuildAsset(() => Put<BossBullet>(bullet, Vector3.zero, null, typeof(SphereCollider)));
				turret.debugTargetObj = new GameObject("Aim").transform;
				quick = turret;
			}
			hedge = Put<HurtableBlock>("Hedge", new Vector3(0f, 5f, 10f), null, typeof(BoxCollider));
			hedge.transform.localScale = new Vector3(40f, 10f, 2f);
		});
		// Two activations make the seed turret fire faster than the pod turret.
		quick.Activate();
		quick.Activate();
		HashSet<GameObject> shots = new HashSet<GameObject>();
		Func<string, float, int> fired = (bullet, seconds) =>
		{
			for (int i = 0; i < seconds * 60f; i++)
			{
				Engine.Run(1);
				// Bullets are gathered into a set every frame, so ones destroyed later are still
				// counted once each.
				shots.UnionWith(Engine.LiveObjects().Where(go => go.name.EndsWith("(Clone)")));
			}
			return shots.Count(go => go.name == bullet + "(Clone)");
		};

		// At the origin the player is within 20 m, so nothing fires. At z −10 the player is about
		// 25 m away.
		Assert.Equal(0, fired("Pod", 1f));
		player.Teleport(new Vector3(0f, 0f, -10f));
		int pods = fired("Pod", 2f);
		Assert.True(fired("Seed", 0f) > pods && pods > 20);
		// A full burst is exactly 100 pods.
		Assert.Equal(100, fired("Pod", 7f));
		Assert.True(fired("Seed", 0f) > 100);
		// Bullets striking the hedge deal stab damage in steps of 19.
		Assert.True(hedge.damage > 0 && hedge.damage % 19 == 0 && hedge.type == DamageTypes.stab);
	}
}
