/*
 * Provides the trap-test scaffolding plus the tests for trigger zones and for traps that route
 * into other traps. TrapTest gives each test a player built as a level holds it, trigger boxes
 * that carry trap lists, and Walk, which teleports the player and runs frames so trigger enter and
 * exit messages arrive. CountingTrap stands at the end of each chain and counts Activate and
 * Deactivate calls, so tests assert on counts instead of side effects. Routing tests call Activate
 * and Deactivate directly in a set order and check the counts afterwards.
 */
using UnityEngine;
using Xunit;

/// <summary>What the trap tests build: the player, trigger boxes and a trap that counts its calls.</summary>
public abstract class TrapTest : GameTest
{
	/// <summary>A player as a level holds it: on the player layer, tagged, with a CharacterController.</summary>
	protected static CharacterController MakePlayer(Vector3 at)
	{
		CharacterController player = Make<CharacterController>("Player");
		// The zone tests rely on this layer and tag. The crate test shows that a non-player body
		// does not fire a zone.
		player.gameObject.layer = (int)WardenLayers.Player;
		player.tag = "Player";
		player.transform.position = at;
		return player;
	}

	/// <summary>A trigger holding a 1-unit trigger box at the point.</summary>
	protected static T MakeZone<T>(string name, Vector3 at, params Trap[] traps) where T : TrapTrigger
	{
		T zone = Make<T>(name);
		zone.transform.position = at;
		// A default BoxCollider is one unit per side and centred on the point, so a walk five
		// units away leaves it.
		zone.gameObject.AddComponent<BoxCollider>().isTrigger = true;
		// The params array is stored as given, so a null entry, as in the zone test, stays in the
		// list.
		zone.traps = traps;
		return zone;
	}

	/// <summary>Moves the player and steps a few frames, so the physics sends its trigger messages.</summary>
	protected static void Walk(CharacterController player, Vector3 to)
	{
		player.transform.position = to;
		// Three frames give the physics time to report the enter or exit after the teleport.
		Engine.Run(3);
	}
}

/// <summary>Counts the calls it gets, as any trap further down a chain would take them.</summary>
public class CountingTrap : Trap
{
	public int on, off;

	public override void Activate()
	{
		// The base call runs first so the trap's own state updates. The count rises on every call,
		// including repeats.
		base.Activate();
		on++;
	}

	public override void Deactivate()
	{
		base.Deactivate();
		off++;
	}
}

/// <summary>Zones, tripwires and stored prefs fire their traps.</summary>
public class TrapZoneTests : TrapTest
{
	[Fact]
	public void ZoneSwitchesItsTrapsAsThePlayerEntersAndLeaves()
	{
		GameObject bridge = new GameObject("Bridge");
		bridge.SetActive(false);
		GameObject wall = new GameObject("Wall");
		SetObjectsActiveTrap door = Make<SetObjectsActiveTrap>("Door");
		door.objectsOn = new[] { bridge };
		door.objectsOff = new[] { wall };
		BoxCollider barrier = Make<BoxCollider>("Barrier");
		barrier.transform.position = new Vector3(0f, 0f, 20f);
		barrier.enabled = false;
		DisableColliderTrap unblock = Make<DisableColliderTrap>("Unblock");
		unblock.colliders = new Collider[] { barrier };
		// The null entry in the trap list must not stop the door from switching.
		TriggerZone zone = MakeZone<TriggerZone>("Zone", Vector3.zero, door, null);
		zone.trapsOnExit = new Trap[] { unblock };
		CharacterController player = MakePlayer(Vector3.zero);
		Rigidbody crate = Make<Rigidbody>("Crate");
		crate.isKinematic = true;
		crate.gameObject.AddComponent<BoxCollider>();
		crate.transform.position = new Vector3(0f, 0f, -5f);

		// The player stands inside from the start, yet firedAtLoad is expected to be false:
		// presence at load does not count as entering.
		Engine.RunFor(1.5f);
		bool firedAtLoad = bridge.activeSelf;
		// The crate is not the player, so moving it into the zone must fire nothing.
		crate.transform.position = Vector3.zero;
		Engine.Run(3);
		bool firedForCrate = bridge.activeSelf;
		// Entering activates the door and deactivates the exit list, which brings the barrier on;
		// the leave below reverses both.
		Walk(player, new Vector3(5f, 0f, 0f));
		Walk(player, Vector3.zero);

		Assert.False(firedAtLoad);
		Assert.False(firedForCrate);
		Assert.True(bridge.activeSelf);
		Assert.False(wall.activeSelf);
		Assert.True(barrier.enabled);

		Walk(player, new Vector3(5f, 0f, 0f));

		Assert.False(bridge.activeSelf);
		Assert.True(wall.activeSelf);
		Assert.False(barrier.enabled);
	}

	[Fact]
	public void OneTimeZoneAndTripwireFireOnlyOnce()
	{
		CountingTrap bell = Make<CountingTrap>("Bell");
		CountingTrap alarm = Make<CountingTrap>("Alarm");
		TriggerZone zone = MakeZone<TriggerZone>("Once", Vector3.zero, bell);
		// With oneTime set, the zone destroys itself after one entry, so later laps neither fire
		// nor deactivate the bell.
		zone.oneTime = true;
		Tripwire wire = MakeZone<Tripwire>("Wire", new Vector3(10f, 0f, 0f), alarm);
		// The GameObject is kept so that the final check proves the whole object was destroyed,
		// not just the component.
		GameObject wireObject = wire.gameObject;
		CharacterController player = MakePlayer(new Vector3(5f, 0f, 0f));
		Engine.RunFor(1.1f);

		for (int i = 0; i < 2; i++)
		{
			Walk(player, Vector3.zero);
			Walk(player, new Vector3(5f, 0f, 0f));
			// The tripwire sits at x 10; crossing it twice is expected to ring the alarm once.
			Walk(player, new Vector3(10f, 0f, 0f));
			Walk(player, new Vector3(5f, 0f, 0f));
		}

		Assert.Equal(1, bell.on);
		Assert.Equal(0, bell.off);
		Assert.True(zone == null);
		Assert.Equal(1, alarm.on);
		Assert.True(wireObject == null);
	}

	[Fact]
	public void PrefTriggerFiresOneListOrTheOtherAtStart()
	{
		// GateOpened is stored as 1 and CaveSeen is never stored, so the gate fires its on list
		// and the unset pref counts as off.
		PlayerPrefs.SetInt("GateOpened", 1);
		CountingTrap open = Make<CountingTrap>("Open");
		CountingTrap shut = Make<CountingTrap>("Shut");
		CountingTrap cave = Make<CountingTrap>("Cave");
		CountingTrap noCave = Make<CountingTrap>("NoCave");
		GetPlayerPrefTrigger gate = Make<GetPlayerPrefTrigger>("Gate");
		gate.prefName = "GateOpened";
		gate.traps = new Trap[] { open };
		gate.prefOffTraps = new Trap[] { shut };
		GetPlayerPrefTrigger unseen = Make<GetPlayerPrefTrigger>("Unseen");
		unseen.prefName = "CaveSeen";
		unseen.traps = new Trap[] { cave };
		unseen.prefOffTraps = new Trap[] { noCave };

		Engine.Run(1);

		Assert.Equal(new[] { 1, 0, 0, 1 }, new[] { open.on, shut.on, cave.on, noCave.on });
	}
}

/// <summary>Traps that route, branch and repeat into other traps.</summary>
public class TrapRoutingTests : TrapTest
{
	[Fact]
	public void KeySwitchFiresAtItsThresholdAndReversesBelowIt()
	{
		GameObject door = new GameObject("Door");
		door.SetActive(false);
		SetObjectsActiveTrap opener = Make<SetObjectsActiveTrap>("Opener");
		opener.objectsOn = new[] { door };
		opener.objectsOff = new GameObject[0];
		MultiKeySwitch locks = Make<MultiKeySwitch>("Locks");
		// With activateState 2, the switch fires on the second Activate, and a single Deactivate
		// below the threshold reverses it.
		locks.activateState = 2;
		locks.traps = new Trap[] { opener };
		CountingTrap lamp = Make<CountingTrap>("Lamp");
		MultiKeySwitch once = Make<MultiKeySwitch>("Once");
		once.activateState = 1;
		once.oneTime = true;
		// Across two activations and two deactivations, the asserts expect exactly one Deactivate
		// and one Activate on the lamp.
		once.deactivateInstead = true;
		once.traps = new Trap[] { lamp };

		locks.Activate();
		bool openAtOne = door.activeSelf;
		locks.Activate();
		bool openAtTwo = door.activeSelf;
		locks.Deactivate();
		once.Activate();
		once.Activate();
		once.Deactivate();
		once.Deactivate();

		Assert.False(openAtOne);
		Assert.True(openAtTwo);
		Assert.False(door.activeSelf);
		Assert.Equal(1, lamp.off);
		Assert.Equal(1, lamp.on);
	}

	[Fact]
	public void ComparisonRoutesByTheGatesToggledBit()
	{
		CountingTrap flowing = Make<CountingTrap>("Flowing");
		CountingTrap stopped = Make<CountingTrap>("Stopped");
		LogicGate gate = Make<LogicGate>("Gate");
		LogicGateComparison compare = Make<LogicGateComparison>("Compare");
		compare.myGate = gate;
		compare.FlowingTraps = new Trap[] { flowing };
		compare.NotFlowingTraps = new Trap[] { stopped };

		// Before the gate is activated the comparison routes to NotFlowing; after it is activated,
		// it routes to Flowing.
		compare.Activate();
		gate.Activate();
		compare.Activate();
		gate.Deactivate();
		// Activate, Deactivate and Deactivate take flowState from 1 to 0 and back to 1, so it
		// toggles like a bit rather than counting.
		gate.Deactivate();

		Assert.Equal(1, stopped.on);
		Assert.Equal(1, flowing.on);
		Assert.Equal(1, gate.flowState);
	}

	[Fact]
	public void RandomTrapsFireByChanceAndPickOneTarget()
	{
		CountingTrap lucky = Make<CountingTrap>("Lucky");
		CountingTrap unlucky = Make<CountingTrap>("Unlucky");
		RandomChanceTrap always = Make<RandomChanceTrap>("Always");
		always.chance = 100f;
		always.onChanceTraps = new Trap[] { lucky };
		// Never keeps its default chance and is expected to fire nothing.
		RandomChanceTrap never = Make<RandomChanceTrap>("Never");
		never.onChanceTraps = new Trap[] { unlucky };
		// All 60 picks must land on exactly one target. The chance that a given target is never
		// picked is (2/3)^60, so each is expected at least once.
		CountingTrap[] picks = { Make<CountingTrap>("A"), Make<CountingTrap>("B"), Make<CountingTrap>("C") };
		RandomTriggerTrap pick = Make<RandomTriggerTrap>("Pick");
		pick.traps = picks;

		for (int i = 0; i < 60; i++)
		{
			always.Activate();
			never.Activate();
			pick.Activate();
		}

		Assert.Equal(60, lucky.on);
		Assert.Equal(0, unlucky.on);
		Assert.Equal(60, picks[0].on + picks[1].on + picks[2].on);
		Assert.All(picks, p => Assert.True(p.on > 0));
	}

	[Fact]
	public void RepeatingTrapFiresEachIntervalUntilItsTimeRunsOut()
	{
		CountingTrap timedBell = Make<CountingTrap>("TimedBell");
		RepeatingTrap timed = Make<RepeatingTrap>("Timed");
		timed.maxDuration = 1f;
		// Firing every 0.25 s for 1 s is 4 intervals, or 5 if a firing happens at time zero. On
		// the same basis the endless trap gives 8 or 9 in 2 s.
		timed.triggerInterval = 0.25f;
		timed.traps = new Trap[] { timedBell };
		CountingTrap endlessBell = Make<CountingTrap>("EndlessBell");
		RepeatingTrap endless = Make<RepeatingTrap>("Endless");
		endless.triggerInterval = 0.25f;
		endless.traps = new Trap[] { endlessBell };
		Engine.Run(1);

		timed.Activate();
		endless.Activate();
		Engine.RunFor(2f);
		int endlessAtTwo = endlessBell.on;
		endless.Deactivate();
		// Another second after Deactivate must add no rings.
		Engine.RunFor(1f);

		Assert.InRange(timedBell.on, 4, 5);
		Assert.False(timed.activated);
		Assert.InRange(endlessAtTwo, 8, 9);
		Assert.Equal(endlessAtTwo, endlessBell.on);
	}

	[Fact]
	public void ProgressFlagFiresItsFlaggedOrUnflaggedList()
	{
		// A fresh save ensures that only the torch flag set below is on.
		SaveSystem.state = new GameSave();
		SaveSystem.state.progressFlags[(int)eProgressFlags.Warden_HasTorch] = true;
		CountingTrap lit = Make<CountingTrap>("Lit");
		CountingTrap dark = Make<CountingTrap>("Dark");
		GetProgressFlag torch = Make<GetProgressFlag>("Torch");
		torch.flagToCheck = eProgressFlags.Warden_HasTorch;
		torch.trapsOnFlagged = new Trap[] { lit };
		torch.trapsOnUnflagged = new Trap[] { dark };
		// Only the torch checks on start. The sling fires nothing until its Activate, which reads
		// the unset flag and fires noSling.
		torch.checkOnStart = true;
		CountingTrap slung = Make<CountingTrap>("Slung");
		CountingTrap noSling = Make<CountingTrap>("NoSling");
		GetProgressFlag sling = Make<GetProgressFlag>("Sling");
		sling.flagToCheck = eProgressFlags.Warden_HasSling;
		sling.trapsOnFlagged = new Trap[] { slung };
		sling.trapsOnUnflagged = new Trap[] { noSling };

		Engine.Run(1);
		int noSlingAtStart = noSling.on;
		sling.Activate();

		Assert.Equal(new[] { 1, 0 }, new[] { lit.on, dark.on });
		Assert.Equal(0, noSlingAtStart);
		Assert.Equal(new[] { 0, 1 }, new[] { slung.on, noSling.on });
	}

	[Fact]
	public void RayCheckFiresOnAHitOrOnAMiss()
	{
		BoxCollider wall = Make<BoxCollider>("Wall");
		wall.transform.position = new Vector3(0f, 0f, 5f);
		CountingTrap onHit = Make<CountingTrap>("OnHit");
		RayCheckTrap seeker = Make<RayCheckTrap>("Seeker");
		seeker.rayDistance = 10f;
		seeker.traps = new Trap[] { onHit };
		CountingTrap onMiss = Make<CountingTrap>("OnMiss");
		RayCheckTrap watcher = Make<RayCheckTrap>("Watcher");
		watcher.rayDistance = 10f;
		watcher.activateOnRayFail = true;
		// The wall at z 5 lies within the 10-unit rays, so the first calls fire only the hit list.
		// Once the wall is deactivated, only the miss list fires.
		watcher.traps = new Trap[] { onMiss };

		seeker.Activate();
		watcher.Activate();
		wall.gameObject.SetActive(false);
		seeker.Activate();
		watcher.Activate();

		Assert.Equal(1, onHit.on);
		Assert.Equal(1, onMiss.on);
	}

	[Fact]
	public void ElevatorRisesAndLowersFiringItsEndTraps()
	{
		Transform bottom = new GameObject("Bottom").transform;
		Transform top = new GameObject("Top").transform;
		top.position = new Vector3(0f, 5f, 0f);
		CountingTrap upTrap = Make<CountingTrap>("Up");
		CountingTrap downTrap = Make<CountingTrap>("Down");
		ElevatorTrap lift = Make<ElevatorTrap>("Lift");
		lift.GetComponent<Rigidbody>().isKinematic = true;
		lift.loweredTrans = bottom;
		lift.raisedTrans = top;
		lift.speedMultiplier = 2f;
		// With a linear speed curve and multiplier 2, the lift is expected between 1.5 and 3.5 on
		// its way from 0 to 5 after 0.25 s.
		lift.speedCurve = global::Make.Curve(0f, 0f, 1f, 1f);
		lift.trapsOnUp = new Trap[] { upTrap };
		lift.trapsOnDown = new Trap[] { downTrap };
		Engine.Run(1);

		lift.Activate();
		Engine.RunFor(0.25f);
		float midway = lift.pos.y;
		// Activating mid-rise sends the lift back down. By 0.4 s it is at the bottom and the down
		// list has fired twice.
		lift.Activate();
		Engine.RunFor(0.4f);
		float back = lift.pos.y;
		int downs = downTrap.on;
		// A third activation carries it up to 5, firing the up list once.
		lift.Activate();
		Engine.RunFor(0.7f);

		Assert.InRange(midway, 1.5f, 3.5f);
		Assert.Equal(0f, back, 3);
		Assert.Equal(2, downs);
		Assert.Equal(5f, lift.pos.y, 3);
		Assert.Equal(1, upTrap.on);
	}
}
