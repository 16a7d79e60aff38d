/*
 * Drives the player through level scenes with scripted input and checks how it moves. PlayerTest
 * clears the static registries and flags an earlier test may have left behind. It also builds
 * trigger zones, solid blocks and lock-on targets inside Engine.Build, and gives helpers that step
 * frames and measure the result. Each test enters a level, sets HostInput axes and buttons, runs a
 * set number of frames or seconds, and checks the player's state, ground speed, height or animator
 * triggers. Several tests take readings part way through and assert them all at the end, so the
 * order of input and frame runs is what each expected number depends on.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Rewired;
using Xunit;

/// <summary>
/// The player as a level scene holds it: the level is loaded as the program loads it and the 2.5 s entry is waited
/// out; the level objects a test meets are built as a level holds them.
/// </summary>
public abstract class PlayerTest : GameTest
{
	/// <summary>
	/// xUnit builds a new instance for each test, so this reset runs before every test in every
	/// derived class.
	/// </summary>
	protected PlayerTest()
	{
		// The game's static target lists and cooldowns outlive the objects of earlier tests.
		EnemyScript.enemies.Clear();
		GenericTargetable.genericTargets.Clear();
		SlingRingTarget.slingRings.Clear();
		FlourishTarget.flourishTargets.Clear();
		FireFunnelPot.firePots.Clear();
		NewWeapon.allWeaponPickups.Clear();
		// stunTimer is private and static, so reflection is the only way to zero it; if the field
		// were renamed, GetField would return null and the constructor would throw.
		typeof(Player).GetField("stunTimer", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0f);
		// Cleared so that the Player.instance read after LoadScene in EnterLevelWithWeapons cannot
		// be a player left over from an earlier test.
		Player.instance = null;
		CamRig.gamePaused = false;
	}

	/// <summary>A trigger zone of the level, with its tag and layer.</summary>
	protected static GameObject Zone(string name, string tag, int layer, Vector3 position, Vector3 size)
	{
		// The lambda captures this local and fills it in, and the zone is returned after Build.
		GameObject zone = null;
		Engine.Build(() =>
		{
			zone = global::Make.Object(null, name, typeof(BoxCollider));
			zone.tag = tag;
			zone.layer = layer;
			zone.transform.position = position;
			// A fresh BoxCollider is a unit cube at the object's centre, so localScale gives the
			// trigger its size in metres. For example, size (4, 2, 20) spans 2 m to each side, 1 m
			// up and down, and 10 m forward and back.
			zone.transform.localScale = size;
			// Set as a trigger so the player passes into the zone instead of colliding with it.
			zone.GetComponent<BoxCollider>().isTrigger = true;
		});
		return zone;
	}

	/// <summary>A solid block of level geometry ("Level/LevelGeom").</summary>
	protected static GameObject Block(string name, Vector3 position, Vector3 size)
	{
		GameObject block = null;
		Engine.Build(() =>
		{
			block = global::Make.Object(null, name, typeof(BoxCollider));
			// Unlike Zone, the collider stays solid and the layer is always LevelStatic, so
			// callers give only name, position and size.
			block.layer = (int)WardenLayers.LevelStatic;
			block.transform.position = position;
			block.transform.localScale = size;
		});
		return block;
	}

	/// <summary>Something the player can lock on to, standing at the position with its head 1.5 m up.</summary>
	protected static T Target<T>(string name, Vector3 position) where T : WEntity
	{
		T target = null;
		Engine.Build(() =>
		{
			target = global::Make.Object(null, name, typeof(T)).GetComponent<T>();
			target.transform.position = position;
			global::Make.Object(target.transform, "Head", typeof(WHeadHeight)).transform.localPosition = Vector3.up * 1.5f;
		});
		return target;
	}

	/// <summary>
	/// Loads a level continuing a saved game whose Tavian carries the named weapons of the level's list: the saved
	/// form takes over and stands with them sheathed.
	/// </summary>
	protected static Player EnterLevelWithWeapons(params string[] weapons)
	{
		// A new GameSave drops weapons and flags written by an earlier test before the Tavian list
		// is filled in.
		SaveSystem.state = new GameSave();
		List<WeaponMemento> list = new List<WeaponMemento>();
		foreach (string weapon in weapons)
			list.Add(new WeaponMemento { name = weapon });
		// Only the Tavian list is written, and each memento carries nothing but the weapon's name.
		SaveSystem.state.weaponLists[WardenForms.Tavian] = list;
		Player.loadSave = true;
		LoadScene("01-0-IntroSequence");
		// StandInit is sent directly so the loaded form stands, and the single frame after it lets
		// that take effect before the player is returned.
		Player.instance.SendMessage("StandInit");
		Engine.Run(1);
		return Player.instance;
	}

	/// <summary>The player's speed over the ground in the last frame.</summary>
	protected static float GroundSpeed(Player player)
	{
		// CharacterController.velocity reflects its last Move, so this reads the previous frame's
		// motion. Zeroing y leaves only horizontal speed: a velocity of (3, -2, 4) gives 5.
		Vector3 v = player.GetComponent<CharacterController>().velocity;
		v.y = 0f;
		return v.magnitude;
	}

	/// <summary>Runs frames until the condition holds (at most the seconds given); whether it came to hold.</summary>
	protected static bool RunUntil(System.Func<bool> condition, float seconds = 5f)
	{
		// Steps in 1/60 s frame times, so the default 5 s allows about 300 frames. The condition
		// is checked after each frame and never before the first one.
		for (float t = 0f; t < seconds; t += 1f / 60f)
		{
			Engine.Run(1);
			if (condition())
				return true;
		}
		return false;
	}

	/// <summary>Asserts the player stands at the position, to a millimetre.</summary>
	protected static void AssertAt(Vector3 expected, Player player)
	{
		// Uses the full 3D distance, so all axes together must be within 1 mm; the message shows
		// the actual position if the check fails.
		Assert.True((player.transform.position - expected).magnitude < 0.001f, "at " + player.transform.position);
	}

	protected static Animator Anim(Player player)
	{
		return player.GetComponent<Animator>();
	}
}

/// <summary>Walking, running, crouching and sliding; jumping and falling; balancing and climbing.</summary>
public class PlayerMovementTests : PlayerTest
{
	/// <summary>
	/// No input is reset between the steps, so each 0.5 s reading is taken on top of all the
	/// earlier inputs. The expected 8, 3.5, 13, 6 and 3.5 show each later condition winning over
	/// the earlier ones.
	/// </summary>
	[Fact]
	public void SpeedFollowsWalkSprintWaterAndRunDisabled()
	{
		Player player = EnterLevel();
		HostInput.SetAxis("MoveY", 1f);
		Engine.RunFor(0.5f);
		float run = GroundSpeed(player);

		HostInput.Press("Walk");
		Engine.RunFor(0.5f);
		float walk = GroundSpeed(player);

		HostInput.Press("Sprint");
		Engine.RunFor(0.5f);
		float sprint = GroundSpeed(player);

		// The pond starts 5 m along z from where the player stands and runs 20 m long, so the
		// forward run reaches it within the next 0.5 s. The test expects a layer 4 trigger with no
		// tag to bring the speed to 6.
		Zone("Pond", "Untagged", 4, player.transform.position + Vector3.forward * 5f, new Vector3(4f, 2f, 20f));
		Engine.RunFor(0.5f);
		float wade = GroundSpeed(player);

		Player.runDisabled = true;
		Engine.RunFor(0.5f);
		float disabled = GroundSpeed(player);
		// runDisabled is static and the constructor does not clear it, so it is reset here, before
		// the asserts, in case one of them fails.
		Player.runDisabled = false;

		// A precision of 2 means each speed must match to two decimal places.
		Assert.Equal(8f, run, 2);
		Assert.Equal(3.5f, walk, 2);
		Assert.Equal(13f, sprint, 2);
		Assert.Equal(6f, wade, 2);
		Assert.Equal(3.5f, disabled, 2);
	}

	[Fact]
	public void CrouchCrawlsAndKeepsCrawlingUnderLowGeometry()
	{
		Player player = EnterLevel();
		CharacterController cc = player.GetComponent<CharacterController>();
		// The ceiling spans y 1.2 to 2.2 and z 2 to 6. That leaves room for the 1 m crouched
		// capsule but not for the 2 m standing one.
		Block("LowCeiling", new Vector3(0f, 1.7f, 4f), new Vector3(4f, 1f, 4f));
		HostInput.Press("Walk");
		HostInput.SetAxis("MoveY", 1f);
		Engine.RunFor(0.2f);

		HostInput.Hold("Crouch");
		Engine.RunFor(0.5f);
		Assert.Equal(Player.States.crouching, player.state);
		Assert.Equal(1f, cc.height);
		Assert.Equal(3f, GroundSpeed(player), 2);

		// Releasing Crouch while still under the block is expected to keep the player crouched and
		// crawling, not standing up into the ceiling.
		Engine.RunFor(0.5f);
		HostInput.Release("Crouch");
		Engine.RunFor(0.3f);
		Assert.Equal(Player.States.crouching, player.state);
		Assert.True(Anim(player).GetBool("Crawling"));

		// More crawling brings the player out from under the block, after which it is expected to
		// stand at full 2 m height.
		Engine.RunFor(1.5f);
		Assert.Equal(Player.States.standing, player.state);
		Assert.Equal(2f, cc.height);
	}

	[Fact]
	public void CrouchAtRunningSpeedSlidesIntoACrouch()
	{
		Player player = EnterLevel();
		CharacterController cc = player.GetComponent<CharacterController>();
		HostInput.SetAxis("MoveY", 1f);
		Engine.RunFor(0.5f);

		// At the 8 m/s run, Crouch is expected to become a slide two frames later: the dodging
		// state, the Slide trigger, crouched height, and a burst above 15 m/s.
		HostInput.Press("Crouch");
		Engine.Run(2);

		Assert.Equal(Player.States.dodging, player.state);
		Assert.True(Anim(player).IsTriggerSet("Slide"));
		Assert.Equal(1f, cc.height);
		Assert.True(GroundSpeed(player) > 15f);

		Engine.RunFor(0.5f);
		// DodgeEnd is sent directly rather than waited for. It is expected to leave the player
		// crouching, then standing one frame later.
		player.SendMessage("DodgeEnd");
		Assert.Equal(Player.States.crouching, player.state);
		Engine.Run(1);
		Assert.Equal(Player.States.standing, player.state);
		Assert.Equal(2f, cc.height);
	}

	[Fact]
	public void HoldingJumpRisesHigherThanATapAndJumpDisabledBlocksIt()
	{
		Player player = EnterLevel();

		// Press gives a short tap and Hold keeps Jump down through the whole second jump; Peak
		// measures the top of each.
		HostInput.Press("Jump");
		float tap = Peak(player);
		HostInput.Hold("Jump");
		float held = Peak(player);
		HostInput.Release("Jump");
		Engine.Run(2);
		Player.jumpDisabled = true;
		HostInput.Press("Jump");
		float blocked = Peak(player);
		// jumpDisabled is static and the constructor does not clear it, so it is reset straight
		// after the blocked attempt.
		Player.jumpDisabled = false;

		Assert.InRange(tap, 1.2f, 1.6f);
		Assert.InRange(held, 2f, 2.5f);
		Assert.Equal(0f, blocked, 2);
		Assert.Equal(Player.States.standing, player.state);
		// Only the two real jumps count; the blocked press adds none.
		Assert.Equal(2, player.numJumps);
	}

	/// <summary>Runs until the player is back on its feet; the highest height it reached.</summary>
	static float Peak(Player player)
	{
		// Starts at 0, so a blocked jump from the floor at y 0 returns 0.
		float peak = 0f;
		// Runs at most 180 frames (3 s at 60 fps). Landing only counts from i 11 on, so a jump
		// that has not yet left the standing state is not taken for a landing.
		for (int i = 0; i < 180; i++)
		{
			Engine.Run(1);
			peak = System.Math.Max(peak, player.transform.position.y);
			if (i > 10 && player.state == Player.States.standing)
				break;
		}
		return peak;
	}

	[Fact]
	public void FallsStaggerFromFiveMetresAndHurtFromSeven()
	{
		Player player = EnterLevel();
		// Cliff6 spans y 0 to 6, and Cliff12, 20 m along x, spans y 0 to 12. Their tops are
		// therefore 6 m and 12 m above the floor, one drop on each side of the thresholds in the
		// test's name.
		Block("Cliff6", new Vector3(0f, 3f, 0f), new Vector3(4f, 6f, 4f));
		Block("Cliff12", new Vector3(20f, 6f, 0f), new Vector3(4f, 12f, 4f));

		// Two frames settle the player on the clifftop. The first RunUntil waits for it to walk
		// off the edge; the second waits for it to land.
		player.Teleport(new Vector3(0f, 6f, 0f));
		Engine.Run(2);
		HostInput.SetAxis("MoveY", 1f);
		Assert.True(RunUntil(() => player.state == Player.States.jumping));
		Assert.True(RunUntil(() => player.state != Player.States.jumping));
		HostInput.SetAxis("MoveY", 0f);
		Assert.Equal(Player.States.inactive, player.state);
		Assert.True(Anim(player).GetCurrentAnimatorStateInfo(0).IsName("HitGroundSoft"));
		Assert.Equal(Player.maxHp, Player.hp);
		// 1.3 s of stagger recovery ensures the second fall starts from standing.
		Engine.RunFor(1.3f);
		Assert.Equal(Player.States.standing, player.state);

		player.Teleport(new Vector3(20f, 12f, 0f), Vector3.forward);
		Engine.Run(2);
		HostInput.SetAxis("MoveY", 1f);
		Assert.True(RunUntil(() => player.state == Player.States.jumping));
		Assert.True(RunUntil(() => player.state != Player.States.jumping));

		Assert.Equal(Player.States.inactive, player.state);
		Assert.True(Anim(player).IsTriggerSet("HardLanding"));
		float damage = Player.maxHp - Player.hp;
		Assert.InRange(damage, 18f, 24f);
		// Damage must be a whole multiple of 2: for example, 20 passes while 19 or 21 fails.
		Assert.Equal(0f, damage % 2f);
	}

	[Fact]
	public void BalanceZoneHoldsTheBalanceStateWhileInside()
	{
		Player player = EnterLevel();
		// The beam trigger spans z 4 to 8, so a forward walk from the origin enters it. The player
		// is expected to cross at 3 m/s and come out past z 7.5 back at the 8 m/s run.
		Zone("Beam", "Zones/BalanceZone", 15, new Vector3(0f, 1f, 6f), new Vector3(1f, 2f, 4f));
		HostInput.SetAxis("MoveY", 1f);

		Assert.True(RunUntil(() => player.state == Player.States.balancing));
		Engine.RunFor(0.3f);
		Assert.Equal(3f, GroundSpeed(player), 2);
		Assert.True(RunUntil(() => player.state != Player.States.balancing));

		Assert.Equal(Player.States.standing, player.state);
		Assert.True(player.transform.position.z > 7.5f);
		Engine.RunFor(0.5f);
		Assert.Equal(8f, GroundSpeed(player), 2);
	}

	[Fact]
	public void LedgeGrabbedMidJumpLetsGoOrHoistsUnlessNoHoist()
	{
		Player player = EnterLevel();
		// Both ledges are thin triggers spanning y 2.5 to 2.7 and z 0.6 to 1.0. The NoHoist one is
		// above the start point; the plain one is 10 m along x.
		Zone("NoHoistLedge", "Zones/NoHoist", 17, new Vector3(0f, 2.6f, 0.8f), new Vector3(2f, 0.2f, 0.4f));
		Zone("Ledge", "Untagged", 17, new Vector3(10f, 2.6f, 0.8f), new Vector3(2f, 0.2f, 0.4f));

		HostInput.Press("Jump");
		Assert.True(RunUntil(() => player.state == Player.States.climbing, 1f));
		// The hang position holds the root at y 1 to three decimals, and it stays there below
		// while forward is held against the NoHoist ledge.
		Assert.Equal(1f, player.transform.position.y, 3);
		Engine.Run(2);
		HostInput.SetAxis("MoveY", 1f);
		Engine.RunFor(0.5f);
		Assert.Equal(Player.States.climbing, player.state);
		Assert.Equal(1f, player.transform.position.y, 3);

		// Back on the stick together with Jump is the let-go input. It is expected to set the Fall
		// trigger and land the player within 2 s.
		HostInput.SetAxis("MoveY", -1f);
		HostInput.Press("Jump");
		Engine.Run(2);
		Assert.Equal(Player.States.jumping, player.state);
		Assert.True(Anim(player).IsTriggerSet("Fall"));
		Assert.True(RunUntil(() => player.state == Player.States.standing, 2f));
		HostInput.SetAxis("MoveY", 0f);
		Engine.RunFor(1f);
		Assert.Equal(Player.States.standing, player.state);

		// The player is moved under the plain ledge, where the same grab followed by forward input
		// is expected to hoist within two frames, under root motion.
		player.Teleport(new Vector3(10f, 0f, 0f), Vector3.forward);
		Engine.Run(2);
		HostInput.Press("Jump");
		Assert.True(RunUntil(() => player.state == Player.States.climbing, 1f));
		Engine.Run(2);
		HostInput.SetAxis("MoveY", 1f);
		Engine.Run(2);

		Assert.Equal(Player.States.inactive, player.state);
		Assert.True(Anim(player).IsTriggerSet("Hoist"));
		Assert.True(player.rootMotion);
	}

	[Fact]
	public void LadderSnapsToItsRungsAndHoistsOffTheTop()
	{
		Player player = EnterLevel();
		// The unit collider is scaled to 1 × 4 × 0.2 and centred at z 3, just ahead of the player.
		GameObject ladder = Zone("Ladder", "Untagged", 25, new Vector3(0f, 0f, 3f), new Vector3(1f, 4f, 0.2f));
		// A local centre of y 0.5 shifts the box up by 0.5 × 4 = 2 m, so the ladder spans y 0 to 4
		// instead of -2 to 2.
		ladder.GetComponent<BoxCollider>().center = new Vector3(0f, 0.5f, 0f);
		HostInput.SetAxis("MoveY", 1f);

		Assert.True(RunUntil(() => player.state == Player.States.climbing));
		// Grabbing is expected to snap the player to x 0, y 0.375, z 2.5, which is 0.5 m in front
		// of the ladder's centre plane, all within 1 mm.
		AssertAt(new Vector3(0f, 0.375f, 2.5f), player);
		Assert.True(RunUntil(() => player.state != Player.States.climbing));

		Assert.Equal(Player.States.inactive, player.state);
		Assert.True(Anim(player).IsTriggerSet("Hoist"));
		// Climbing past the top is expected to end in a Hoist with the player at about y 2.5.
		Assert.InRange(player.transform.position.y, 2.3f, 2.7f);
	}

	[Fact]
	public void VinesHoldThePlayerWithinThemUntilItDrops()
	{
		Player player = EnterLevel();
		// The vines span x -1 to 1, y 2 to 6 and z 0.6 to 0.8, so a jump from the origin reaches
		// them.
		Zone("Vines", "Untagged", 18, new Vector3(0f, 4f, 0.7f), new Vector3(2f, 4f, 0.2f));

		HostInput.Press("Jump");
		Assert.True(RunUntil(() => player.state == Player.States.climbing, 1f));
		float grabHeight = player.transform.position.y;
		// After 1.5 s of sideways input, the player is expected to be at x 0.3 to 0.7, still
		// inside the vines and at its grab height.
		HostInput.SetAxis("MoveX", 1f);
		Engine.RunFor(1.5f);

		Assert.Equal(Player.States.climbing, player.state);
		Assert.InRange(player.transform.position.x, 0.3f, 0.7f);
		Assert.Equal(grabHeight, player.transform.position.y, 3);

		HostInput.SetAxis("MoveX", 0f);
		HostInput.SetAxis("MoveY", -1f);
		// The same back-plus-Jump input as on a ledge lets go of the vines.
		HostInput.Press("Jump");
		Engine.Run(2);
		Assert.Equal(Player.States.jumping, player.state);
		Assert.True(Anim(player).IsTriggerSet("Fall"));
		Assert.True(RunUntil(() => player.state == Player.States.standing, 1f));
	}
}
