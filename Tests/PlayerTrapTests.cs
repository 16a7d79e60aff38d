/*
 * Fires the level's traps at the player and the camera, and also checks the free-fly debug camera
 * and debug logging. Traps are created with Make or inside Engine.Build and fired with Activate or
 * Deactivate. Their effects are read back as player state, animator triggers and states, camera
 * offsets, or captured console text. Most tests record values at fixed points and assert them
 * together at the end, so each expectation depends on the order of activations and frame runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using Xunit;

/// <summary>Traps that check, shift, arm, hold, turn, animate and hurt the player, collapse the floor or shake the camera.</summary>
public class PlayerTrapTests : LevelPlayTest
{
	/// <summary>
	/// Looked up from Player.instance on every use rather than cached.
	/// </summary>
	static Animator PlayerAnim
	{
		get { return Player.instance.GetComponent<Animator>(); }
	}

	[Fact]
	public void ForcedShapeshiftSwitchesTheFormChecksAndWeaponTrapsArmTheNewForm()
	{
		EnterLevel();
		// The Medeira weapon list goes into the save before the shapeshift, which is why the axe
		// is expected among the carried weapons once the form switches.
		SaveSystem.state.weaponLists[WardenForms.Medeira] = new List<WeaponMemento> { new WeaponMemento { name = "W2-Axe" } };
		CountingTrap[] doors = new CountingTrap[2];
		CheckWardenFormTrap[] checks = new CheckWardenFormTrap[2];
		ForceShapeshiftTrap toMedeira = null;
		EquipToPlayerTrap giveSword = null;
		NewWeapon sword = null;
		Engine.Build(() =>
		{
			// Check 0 wants Tavian and check 1 wants Medeira; each drives its own counting door
			// and also checks on scene load.
			for (int i = 0; i < 2; i++)
			{
				checks[i] = Make<CheckWardenFormTrap>("Check" + i);
				checks[i].triggeringForm = i == 0 ? WardenForms.Tavian : WardenForms.Medeira;
				checks[i].trap = doors[i] = Make<CountingTrap>("Door" + i);
				checks[i].checkOnSceneLoad = true;
			}
			toMedeira = Make<ForceShapeshiftTrap>("ToMedeira");
			toMedeira.form = WardenForms.Medeira;
			toMedeira.playAnim = true;
			sword = (NewWeapon)UnityEngine.Object.Instantiate(Assets.Weapons[0], new Vector3(3f, 0.5f, 3f), Quaternion.identity);
			giveSword = Make<EquipToPlayerTrap>("GiveSword");
			giveSword.weapon = sword;
		});
		// One frame lets the scene-load checks run. Only door 0 is expected to count, because the
		// player is still Tavian.
		Engine.Run(1);
		int[] atLoad = { doors[0].on, doors[1].on };

		// The Shapeshift trigger is read at once, before any frame runs, because playAnim is set.
		toMedeira.Activate();
		bool shapeshiftAnim = PlayerAnim.IsTriggerSet("Shapeshift");
		Engine.RunFor(2f);
		// Player.instance is read only after 2 s, once the shapeshift has had time to finish; the
		// rest of the test inspects this player.
		Player player = Player.instance;
		// Firing both checks after the switch is expected to raise door 1 alone, so the counts end
		// at 1 and 1.
		Array.ForEach(checks, check => check.Activate());
		giveSword.Activate();
		Engine.Run(1);
		// Names are sorted so the comparison does not depend on the order of the children.
		string[] carried = player.GetComponentsInChildren<NewWeapon>().Select(w => NewWeapon.SanitizeWeaponName(w.name)).OrderBy(n => n).ToArray();
		NewWeapon inHand = player.activeWeapon;
		// The break trap is expected to destroy the sword in hand and leave the axe as the one
		// weapon still carried.
		Make<BreakWeaponTrap>("Shatter").Activate();
		Engine.Run(1);
		bool swordGone = sword == null && player.activeWeapon == null && player.GetComponentsInChildren<NewWeapon>().Length == 1;
		// A ClearInventoryTrap set to act on scene load is built now; the frame after it is
		// expected to leave no weapons under the player.
		Engine.Build(() => Make<ClearInventoryTrap>("ClearAtLoad").activateOnSceneLoad = true);
		Engine.Run(1);

		Assert.Equal(new[] { 1, 0 }, atLoad);
		Assert.True(shapeshiftAnim);
		Assert.Equal(WardenForms.Medeira, player.wardenForm);
		Assert.Equal(new[] { 1, 1 }, doors.Select(d => d.on));
		Assert.Equal(new[] { "W1-Sword", "W2-Axe" }, carried);
		Assert.Same(sword, inHand);
		Assert.True(swordGone);
		Assert.Empty(player.GetComponentsInChildren<NewWeapon>());
	}

	/// <summary>How far the player gets along z with the stick held forward for a second.</summary>
	static float RunForward()
	{
		// Forward is held for 1 s, then released for 0.5 s so the player has stopped before the z
		// distance is read.
		float from = Player.instance.transform.position.z;
		Rewired.HostInput.SetAxis("MoveY", 1f);
		Engine.RunFor(1f);
		Rewired.HostInput.SetAxis("MoveY", 0f);
		Engine.RunFor(0.5f);
		return Player.instance.transform.position.z - from;
	}

	[Fact]
	public void LimitFreezeAndHurtTrapsHoldThePlayer()
	{
		Player player = EnterLevel();
		// Limit keeps its defaults, which are expected to forbid jumping and running; Lift
		// switches both back on.
		SetPlayerLimitationsTrap limit = Make<SetPlayerLimitationsTrap>("Limit"), lift = Make<SetPlayerLimitationsTrap>("Lift");
		lift.canJump = lift.canRun = true;
		FreezePlayerTrap freeze = Make<FreezePlayerTrap>("Freeze");
		freeze.freezeTime = 1f;
		HurtEntityTrap hurt = Make<HurtEntityTrap>("Curse");
		// Twenty damage is aimed at the player's transform and checked as maxHp - 20.
		hurt.entities = new[] { player.transform };
		hurt.damage = 20;

		limit.Activate();
		Press("Jump");
		Player.States jumpWhileLimited = player.state;
		float limitedRun = RunForward();
		lift.Activate();
		Press("Jump");
		Player.States jumpWhenLifted = player.state;
		// The 1.5 s lets the lifted jump land before the run is measured.
		Engine.RunFor(1.5f);
		float liftedRun = RunForward();
		freeze.Activate();
		// With freezeTime 1, the player is expected to be inactive at 0.9 s and standing again by
		// 1.1 s.
		Engine.RunFor(0.9f);
		Player.States frozen = player.state;
		Engine.RunFor(0.2f);
		Player.States released = player.state;
		hurt.Activate();

		Assert.Equal(Player.States.standing, jumpWhileLimited);
		Assert.InRange(limitedRun, 2.5f, 4.5f);
		Assert.Equal(Player.States.jumping, jumpWhenLifted);
		Assert.InRange(liftedRun, 6f, 10f);
		Assert.Equal(Player.States.inactive, frozen);
		Assert.Equal(Player.States.standing, released);
		Assert.Equal(Player.maxHp - 20f, Player.hp);
	}

	[Fact]
	public void RotateAndMecanimTrapsTakeThePlayerAsTheirTarget()
	{
		Player player = EnterLevel();
		RotateObjectTrap turnPlayer = Make<RotateObjectTrap>("TurnPlayer"), watch = Make<RotateObjectTrap>("Watch");
		// With instant set, the player takes the marker's rotation at once.
		turnPlayer.rotatePlayerInstance = turnPlayer.instant = true;
		turnPlayer.toThisRotation = new GameObject("Marker").transform;
		// The marker has 20° of pitch, but the player is expected to face +x (yaw 90) within 0.1°,
		// so only the heading is carried over.
		turnPlayer.toThisRotation.rotation = Quaternion.Euler(20f, 90f, 0f);
		// The statue stands at x 10; turning to face the player at the origin is expected to leave
		// it facing -x after 0.6 s.
		watch.objectToRotate = new GameObject("Statue").transform;
		watch.objectToRotate.position = new Vector3(10f, 3f, 0f);
		watch.facePlayerPosition = true;
		// Cheer fires its trigger on the player's animator when activated, Pose forces Kneel when
		// deactivated, and DoorTrap drives a separate Animator.
		MecanimTrap cheer = Make<MecanimTrap>("Cheer"), pose = Make<MecanimTrap>("Pose"), door = Make<MecanimTrap>("DoorTrap");
		cheer.animatePlayerInstance = pose.animatePlayerInstance = pose.forceAnim = true;
		cheer.activateName = "Cheer";
		pose.deactivateName = "Kneel";
		door.target = Make<Animator>("Door");
		door.target.gameObject.SetActive(false);
		door.activateName = "Open";

		turnPlayer.Activate();
		Vector3 playerFacing = player.transform.forward;
		watch.Activate();
		Engine.RunFor(0.6f);
		cheer.Activate();
		pose.Deactivate();
		// The first activation hits the door while its object is inactive and is expected to set
		// nothing; the same activation after SetActive sets Open.
		door.Activate();
		bool openedWhileInactive = door.target.IsTriggerSet("Open");
		door.target.gameObject.SetActive(true);
		door.Activate();

		Assert.True(Vector3.Angle(Vector3.right, playerFacing) < 0.1f);
		Assert.True(Vector3.Angle(-Vector3.right, watch.objectToRotate.forward) < 1f);
		Assert.True(PlayerAnim.IsTriggerSet("Cheer"));
		Assert.True(PlayerAnim.GetCurrentAnimatorStateInfo(0).IsName("Kneel"));
		Assert.False(openedWhileInactive);
		Assert.True(door.target.IsTriggerSet("Open"));
	}

	/// <summary>
	/// The main camera's local offset from its parent; 0 means no shake displacement.
	/// </summary>
	static float CamOffset
	{
		get { return Camera.main.transform.localPosition.magnitude; }
	}

	[Fact]
	public void CollapseDropsTheBricksAndHoldsThePlayerAsTheCameraShakes()
	{
		Player player = EnterLevel();
		CollapsingBrickArea area = null;
		Rigidbody[] bricks = new Rigidbody[3];
		Engine.Build(() =>
		{
			area = Make<CollapsingBrickArea>("Collapse");
			// The three kinematic bricks sit at x -1, 0 and 1, y 0.5, z 10. The collapse is
			// expected to make them non-kinematic triggers that fall below y 0.
			for (int i = 0; i < bricks.Length; i++)
			{
				bricks[i] = global::Make.Object(area.transform, "Brick" + i, typeof(BoxCollider), typeof(Rigidbody)).GetComponent<Rigidbody>();
				bricks[i].isKinematic = true;
				bricks[i].transform.position = new Vector3(i - 1f, 0.5f, 10f);
			}
			area.toDisable = new GameObject("Floor");
			area.toEnable = new GameObject("Rubble");
			area.toEnable.SetActive(false);
		});
		// A 0.5 s shake is expected to offset the camera by 0.01 to 0.2 on the first frame and to
		// be back at 0 by 1.5 s.
		CamShaker shaker = Make<CamShaker>("Rumble");
		shaker.duration = 0.5f;

		area.Activate();
		shaker.Activate();
		Engine.Run(1);
		float shaking = CamOffset;
		Engine.RunFor(1.5f);
		float afterShake = CamOffset;
		// Deactivating is expected to leave the camera still, except when shakeOnDeactivate is
		// set.
		shaker.Deactivate();
		Engine.Run(1);
		float deactivated = CamOffset;
		shaker.shakeOnDeactivate = true;
		shaker.Deactivate();
		Engine.Run(1);

		Assert.Equal(Player.States.inactive, player.state);
		Assert.True(PlayerAnim.IsTriggerSet("Jump"));
		Assert.False(area.toDisable.activeSelf);
		Assert.True(area.toEnable.activeSelf);
		// The collapse is also expected to hold the player inactive with the Jump trigger set,
		// hide Floor and show Rubble.
		Assert.All(bricks, b => Assert.True(!b.isKinematic && b.GetComponent<Collider>().isTrigger && b.position.y < 0f));
		Assert.InRange(shaking, 0.01f, 0.2f);
		Assert.Equal(0f, afterShake);
		Assert.Equal(0f, deactivated);
		Assert.True(CamOffset > 0.01f);
	}
}

/// <summary>The free-fly debug camera.</summary>
public class FreeflyCamTests : LevelPlayTest
{
	[Fact]
	public void FreeflyCamFliesFreeOfTimeTunesItsFocusAndJumpHandsBackToThePlayer()
	{
		Player player = EnterLevel();
		FreeflyCam fly = null;
		DepthOfField dof = null;
		Engine.Build(() =>
		{
			// The FreeflyCam is built idle and expected to stay inactive until Toggle. Its child
			// camera carries the DepthOfField that the keys tune.
			fly = global::Make.Object<FreeflyCam>(null, "FreeflyCam");
			dof = global::Make.Object(fly.transform, "Camera", typeof(Camera), typeof(DepthOfField)).GetComponent<DepthOfField>();
		});
		Engine.Run(1);
		GameObject hud = UGUIManager.instance.transform.FindChild("GameGUI").gameObject;
		bool idleActive = fly.gameObject.activeSelf;

		FreeflyCam.Toggle();
		// A timeScale of 0 checks that flight, turning and focus still respond while game time is
		// stopped.
		Time.timeScale = 0f;
		Rewired.HostInput.SetAxis("MoveY", 1f);
		Rewired.HostInput.SetAxis("Target", 1f);
		// MoveY, Target and the Greater key held for 0.5 s are expected to move the camera to z 5
		// and y -5 and set the focal size to 0.05.
		Engine.HoldKey(KeyCode.Greater);
		Engine.RunFor(0.5f);
		Rewired.HostInput.SetAxis("MoveY", 0f);
		Rewired.HostInput.SetAxis("Target", 0f);
		Engine.ReleaseKey(KeyCode.Greater);
		Vector3 flown = fly.transform.position;
		float focalSizeWhilePaused = dof.focalSize;
		// CamX for 0.5 s is expected to turn the camera to yaw 50.
		Rewired.HostInput.SetAxis("CamX", 1f);
		Engine.RunFor(0.5f);
		Rewired.HostInput.SetAxis("CamX", 0f);
		Time.timeScale = 1f;
		// P is expected to switch depth of field off, and LeftBracket held while it is off is
		// expected to leave focalLength at 10.
		Engine.PressKey(KeyCode.P);
		Engine.Run(1);
		bool dofOff = !dof.enabled;
		Engine.HoldKey(KeyCode.LeftBracket);
		Engine.RunFor(0.5f);
		float focalLengthWhileOff = dof.focalLength;
		// A second P turns depth of field back on, and Greater held at normal time is expected to
		// bring the focal size to about 0.55.
		Engine.PressKey(KeyCode.P);
		Engine.HoldKey(KeyCode.Greater);
		Engine.RunFor(0.5f);
		bool flying = fly.gameObject.activeSelf && !hud.activeSelf && player.state == Player.States.inactive;
		// Jump is expected to hand control back: the fly camera goes inactive, the HUD returns,
		// and the player is standing.
		Press("Jump");
		Engine.RunFor(0.2f);

		Assert.False(idleActive);
		Assert.True(flying);
		// A camera depth of 100 is expected on the fly camera while it is in use.
		Assert.Equal(100f, dof.GetComponent<Camera>().depth);
		Assert.Equal(5f, flown.z, 1);
		Assert.Equal(-5f, flown.y, 1);
		Assert.Equal(50f, fly.transform.eulerAngles.y, 0);
		Assert.Equal(0.05f, focalSizeWhilePaused, 3);
		Assert.True(dofOff);
		Assert.Equal(10f, focalLengthWhileOff);
		Assert.Equal(0.55f, dof.focalSize, 1);
		Assert.Equal(10f, dof.focalLength);
		Assert.False(fly.gameObject.activeSelf);
		Assert.True(hud.activeSelf);
		Assert.Equal(Player.States.standing, player.state);
	}
}

/// <summary>Debug logging switched on by its flags.</summary>
public class DebugLoggingTests : GameTest
{
	[Fact]
	public void StateLoggerAndTrapsLogOnlyWhenTheirFlagsAreRaised()
	{
		Animator anim = Make<Animator>("Golem");
		SMB_OutputDebug logger = Engine.AddStateBehaviour<SMB_OutputDebug>(anim, "Idle");
		logger.outputText = "golem idle";
		logger.onEnter = logger.onExit = true;
		CountingTrap bell = Make<CountingTrap>("Bell");
		SendMessageTrap ring = Make<SendMessageTrap>("RingBell");
		ring.sendTarget = bell.gameObject;
		ring.functionName = "Activate";
		// Console output is captured in a StringWriter. The finally block restores the writer and
		// both static flags, so a failing step cannot leave logging on for later tests.
		TextWriter console = Console.Out;
		StringWriter log = new StringWriter();
		Engine.logToConsole = true;
		Console.SetOut(log);
		try
		{
			// Playing Idle and then Walk gives one entry into and one exit from the logged state.
			anim.Play("Idle");
			Engine.Run(2);
			anim.Play("Walk");
			Engine.Run(1);
			// The first send happens with debugAllTraps off and is expected to log nothing. Both
			// sends still activate the bell, so it counts 2.
			ring.Activate();
			Trap.debugAllTraps = true;
			ring.Activate();
		}
		finally
		{
			Trap.debugAllTraps = false;
			Engine.logToConsole = false;
			Console.SetOut(console);
		}

		// RemoveEmptyEntries drops the empty entry after the final newline, so exactly these three
		// lines must have been written.
		Assert.Equal(new[] { "ENTERING golem idle", "EXITING golem idle", "RingBell has sent a message to Bell" }, log.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));
		Assert.Equal(2, bell.on);
	}
}
