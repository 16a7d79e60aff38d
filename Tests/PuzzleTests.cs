/*
 * Checks puzzle objects by building each one in a freshly entered level inside Engine.Build, then
 * driving it through Activate calls or held input while the engine runs frames. Each test saves
 * what it sees into locals as it goes and asserts everything at the end, so a failed assert does
 * not stop a later step from running. The memory game tests read the shown pattern back from the
 * manager's particle emissions. The lever, crank and piston tests reach their puzzles through a
 * use prompt placed before the player walks to 1.5. The garden tests read static counters, stats,
 * animator state and collider flags.
 */
using System.Collections.Generic;
using System.Linq;
using SolriVia;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>The memory game and the riddle keyboard.</summary>
public class MemoryAndRiddleTests : LevelPlayTest
{
	/// <summary>
	/// TryGetValue leaves the out value at its default when the stat is missing, so a stat that was
	/// never recorded reads as 0.
	/// </summary>
	static int Stat(eStats stat)
	{
		int value;
		CheevoManager.stats.TryGetValue(stat, out value);
		return value;
	}

	/// <summary>Watches the belches as the player does, and names the pads whose colours they show.</summary>
	static List<MemoryGameTrap> Watch(ParticleSystem belch, MemoryGameTrap[] pads, int count)
	{
		List<MemoryGameTrap> seen = new List<MemoryGameTrap>();
		// Each frame where the emitted count has changed adds one pad, so two belches in the same
		// frame would count as one. The cap of 900 frames ends the watch even if the manager never
		// belches.
		for (int i = 0, emitted = belch.emitted; i < 900 && seen.Count < count; i++)
		{
			Engine.Run(1);
			if (belch.emitted != emitted)
				seen.Add(pads.Single(pad => pad.myColour.Equals(belch.startColor)));
			emitted = belch.emitted;
		}
		// Runs 1.1 s past the last belch counted, so the caller's pad presses come after that
		// point.
		Engine.RunFor(1.1f);
		return seen;
	}

	[Fact]
	public void MemoryGameGrowsItsPatternEachRoundAndEndsOnAWrongPad()
	{
		EnterLevel();
		Transform sounds = GameObject.Find("HUD/GUISounds").transform;
		SoapboxAgent yes = global::Make.Object<SoapboxAgent>(sounds, "YesChime"), no = global::Make.Object<SoapboxAgent>(sounds, "NoChime");
		MemoryGameManager belchy = null;
		// The pads are red, green and white, which lets Watch match each belch to one pad by
		// colour.
		MemoryGameTrap[] pads = new MemoryGameTrap[3];
		CountingTrap round = null, won = null, lost = null;
		Engine.Build(() =>
		{
			Color[] colours = { Color.red, Color.green, Color.white };
			for (int i = 0; i < pads.Length; i++)
			{
				pads[i] = global::Make.Object(null, "Pad" + i, typeof(MeshRenderer), typeof(MemoryGameTrap)).GetComponent<MemoryGameTrap>();
				pads[i].GetComponent<Renderer>().material.SetColor("_Tint", colours[i]);
				global::Make.Object<Shuriken>(pads[i].transform, "Sparks");
			}
			belchy = global::Make.Object(null, "Belchy", typeof(Animator), typeof(MemoryGameManager)).GetComponent<MemoryGameManager>();
			// With a start length of 2 and a maximum of 3, round one shows two pads and round two
			// shows three. Winning that second round wins the game, which is why round.on and
			// won.on are both 1 at the first check.
			belchy.initialSequenceLength = 2;
			belchy.maxSequenceLength = 3;
			belchy.allElements = pads;
			belchy.triggerOnOutput = belchy.GetComponent<Animator>();
			belchy.psOnOutput = global::Make.Object<Shuriken>(belchy.transform, "Belch");
			belchy.trapOnWinRound = round = global::Make.Object<CountingTrap>(null, "NextRound");
			belchy.trapOnWinGame = won = global::Make.Object<CountingTrap>(null, "Prize");
			belchy.trapOnLose = lost = global::Make.Object<CountingTrap>(null, "Scolding");
		});
		ParticleSystem belch = belchy.psOnOutput.ps;

		pads[0].Activate();
		// A pad pressed before any game has started should play neither chime.
		bool heardOutsideAGame = yes.playing || no.playing;
		belchy.Activate();
		List<MemoryGameTrap> first = Watch(belch, pads, 2);
		first.ForEach(pad => pad.Activate());
		Engine.Run(2);
		belchy.Activate();
		// The second round should repeat round one's two pads and then add a third, as asserted by
		// comparing first with the first two of second.
		List<MemoryGameTrap> second = Watch(belch, pads, 3);
		second.ForEach(pad => pad.Activate());
		Engine.Run(2);

		Assert.False(heardOutsideAGame);
		Assert.NotEqual(first[0], first[1]);
		Assert.Equal(first, second.Take(2));
		Assert.True(yes.playing);
		Assert.Equal(new[] { 1, 1, 0 }, new[] { round.on, won.on, lost.on });

		// The yes chime is stopped here, so the later check that it is not playing shows that
		// losing plays no yes chime.
		yes.Stop();
		belchy.Activate();
		MemoryGameTrap next = Watch(belch, pads, 2)[0];
		// Pressing any pad other than the first one shown is a wrong move. The correct pad pressed
		// after it should not rescue the game.
		pads.First(pad => pad != next).Activate();
		next.Activate();
		// The emitted count is recorded after the wrong press. Since it is unchanged 5 s later,
		// the lost game shows no further pattern.
		int belches = belch.emitted;
		Engine.RunFor(5f);

		Assert.True(no.playing);
		Assert.False(yes.playing);
		Assert.Equal(new[] { 1, 1, 1 }, new[] { round.on, won.on, lost.on });
		Assert.Equal(belches, belch.emitted);

		belchy.Activate();
		Watch(belch, pads, 1)[0].Activate();
		// Watch with a count of 1 returns at most one pad, so Single here asserts that a new game,
		// played correctly at first, still belches. The unchanged lose count shows the earlier
		// loss was not counted again.
		Assert.Single(Watch(belch, pads, 1));
		Assert.Equal(1, lost.on);
	}

	[Fact]
	public void KeyboardUnlocksEachAnswerAndClearsAWrongOne()
	{
		EnterLevel();
		// Two riddle flags are set before solving. The test later expects Riddle_Primary to be 2
		// and Riddle_All to rise by exactly one.
		SetProgressFlag.SetFlag(eProgressFlags.Riddle_Chasm, true);
		SetProgressFlag.SetFlag(eProgressFlags.Riddle_Grove, true);
		int solvedBefore = Stat(eStats.Riddle_All);
		GameObject door = new GameObject("Door"), cache = new GameObject("Cache");
		TextMeshPro display = null;
		Dictionary<char, RiddleKeyScript> keys = new Dictionary<char, RiddleKeyScript>();
		Engine.Build(() =>
		{
			RiddleKeyboardScript board = global::Make.Object(null, "Keyboard", typeof(SoapboxManager), typeof(RiddleKeyboardScript)).GetComponent<RiddleKeyboardScript>();
			board.inputDisplay = display = global::Make.Object<TextMeshPro>(board.transform, "Display");
			// Two answers of different lengths each open their own object once typed.
			board.solutions = new[]
			{
				new RiddleKeyboardScript.Solution { answer = "CAB", traps = new Trap[] { Show(door) } },
				new RiddleKeyboardScript.Solution { answer = "BA", traps = new Trap[] { Show(cache) } },
			};
			foreach (char letter in "ABC")
			{
				keys[letter] = global::Make.Object<RiddleKeyScript>(board.transform, "Key" + letter);
				keys[letter].glowCurve = global::Make.Curve(0f, 1f, 1f, 0f);
				global::Make.Object<TextMesh>(keys[letter].transform, "Letter").text = letter.ToString();
				global::Make.Object<MeshRenderer>(keys[letter].transform, "RiddleTile");
			}
		});
		// One frame lets the keyboard and its keys start before the first press.
		Engine.Run(1);

		// Presses each letter 0.3 s apart, then waits 1.1 s and returns the display text as it
		// stands at that moment.
		System.Func<string, string> type = word =>
		{
			foreach (char letter in word)
			{
				keys[letter].Activate();
				Engine.RunFor(0.3f);
			}
			Engine.RunFor(1.1f);
			return display.text;
		};
		string typed = type("BA");
		Color shown = display.color;
		// The 2.5 s wait after each word gives the display time to reset before the next word
		// starts.
		Engine.RunFor(2.5f);
		// The test expects only "AAA" to show for this four-key word, with the text turned red,
		// and expects the display to be empty 2.5 s later.
		string wrong = type("AAAC");
		Color wrongShown = display.color;
		Engine.RunFor(2.5f);
		string cleared = display.text;
		type("CAB");
		// The B tile's emissive strength is read at this point after typing "CAB", and is expected
		// to be part way through its glow, between 0.3 and 0.7.
		float glow = keys['B'].transform.FindChild("RiddleTile").GetComponent<Renderer>().material.GetFloat("_EmissiveStr");

		Assert.Equal("BA", typed);
		Assert.True(shown.g > 0.9f && shown.r < 0.1f);
		Assert.True(cache.activeSelf);
		Assert.Equal("AAA", wrong);
		Assert.True(wrongShown.r > 0.9f && wrongShown.g < 0.1f);
		Assert.Equal("", cleared);
		Assert.True(door.activeSelf);
		Assert.InRange(glow, 0.3f, 0.7f);
		Assert.Equal(solvedBefore + 1, Stat(eStats.Riddle_All));
		Assert.Equal(2, Stat(eStats.Riddle_Primary));
	}
}

/// <summary>The stick-shift blocks, the crank and the shunt piston, worked from their use prompts.</summary>
public class LeverPuzzleTests : LevelPlayTest
{
	/// <summary>A use prompt just ahead that fires the traps.</summary>
	static void Prompt(params Trap[] traps)
	{
		// Sets the traps the prompt fires. Each lever test then walks to 1.5 and presses or holds
		// Use there.
		Zone<GenericUseTrigger>("Prompt", 3f, 4f, "Zones/GenericUse").traps = traps;
	}

	static Camera Cam()
	{
		return GameObject.Find("CamRig/CamOffset/CamPoint/Camera").GetComponent<Camera>();
	}

	static float Scrub(Animator anim)
	{
		// This is the played fraction of layer 0's current state, which the crank and piston tests
		// compare with their t values.
		return anim.GetCurrentAnimatorStateInfo(0).normalizedTime;
	}

	/// <summary>Holds Use and pushes the stick along the axis for the time, then lets go of both.</summary>
	static void Work(string axis, float seconds)
	{
		// Use is held before the axis is set, and the axis is zeroed before Use is released. The
		// final frame lets the release take effect before the caller reads any values.
		Rewired.HostInput.Hold("Use");
		Rewired.HostInput.SetAxis(axis, 1f);
		Engine.RunFor(seconds);
		Rewired.HostInput.SetAxis(axis, 0f);
		Rewired.HostInput.Release("Use");
		Engine.Run(1);
	}

	static StickShiftTargetObject Block(string name, float x)
	{
		StickShiftTargetObject block = global::Make.Object(null, name, typeof(BoxCollider), typeof(StickShiftTargetObject)).GetComponent<StickShiftTargetObject>();
		block.transform.position = new Vector3(x, 0.5f, 12f);
		// With toggleKinemacy set, the block is expected to be non-kinematic while the lever
		// drives it and kinematic again once Use lets go.
		block.toggleKinemacy = true;
		block.gemRen = global::Make.Object<MeshRenderer>(block.transform, "Gem");
		global::Make.Object<PointOfInterest>(block.transform, "Poi");
		return block;
	}

	[Fact]
	public void StickShiftMovesTheLitBlocksAwayFromTheCameraUntilUseLetsGo()
	{
		Player player = EnterLevel();
		StickShiftTargetObject block = null, unlit = null;
		CountingTrap hum = null;
		Engine.Build(() =>
		{
			StickShiftLever lever = global::Make.Object(null, "Lever", typeof(MeshRenderer), typeof(Animator), typeof(StickShiftLever)).GetComponent<StickShiftLever>();
			lever.speed = 2f;
			lever.switchColour = Color.green;
			lever.objects = new[] { block = Block("Block", 3f), unlit = Block("Unlit", -3f) };
			// This block is not among the lever's objects, is not kinematic and is raised 3 units.
			StickShiftTargetObject dropped = Block("Dropped", -6f);
			dropped.toggleKinemacy = false;
			dropped.transform.position += Vector3.up * 3f;
			// An inactive block in the lever's list should not move: its z is checked to still be
			// 12.
			unlit.gameObject.SetActive(false);
			lever.zoneCam = global::Make.Object<ZoneCameraTrap>(null, "BlockCam");
			lever.zoneCam.fov = 40;
			lever.trapOnActivate = hum = global::Make.Object<CountingTrap>(null, "Hum");
			Prompt(lever);
		});
		WalkTo(1.5f);
		float fov = Cam().fieldOfView;

		Press("Use");
		Rewired.HostInput.SetAxis("MoveY", 1f);
		Engine.RunFor(1f);
		bool driven = !block.GetComponent<Rigidbody>().isKinematic && player.state == Player.States.inactive;
		float zoned = Cam().fieldOfView;
		Rewired.HostInput.SetAxis("MoveY", 0f);
		Engine.Run(2);
		Vector3 moved = block.transform.position;
		Press("Use");
		Engine.RunFor(1.5f);

		Assert.True(driven);
		// The block starts at z 12, and at speed 2 it moves for about 1 s plus two frames, which
		// lands it near 14. The range 13.5 to 14.2 allows for frame timing.
		Assert.InRange(moved.z, 13.5f, 14.2f);
		Assert.Equal(40f, zoned, 1);
		// After the second Use press, the block should stay where it was when the stick was
		// released.
		Assert.InRange(Vector3.Distance(moved, block.transform.position), 0f, 0.01f);
		Assert.True(block.GetComponent<Rigidbody>().isKinematic);
		Assert.Equal(12f, unlit.transform.position.z);
		// The hum trap fires on once when the lever is taken and off once when it is let go.
		Assert.Equal(new[] { 1, 1 }, new[] { hum.on, hum.off });
		Assert.Equal(fov, Cam().fieldOfView, 1);
		Assert.Equal(Player.States.standing, player.state);
	}

	[Fact]
	public void CrankScrubsItsGateUnwindsWhenLetGoAndLocksAtAFullTurn()
	{
		Player player = EnterLevel();
		CrankTrigger crank = null;
		Animator gate = null;
		CountingTrap opened = null;
		Engine.Build(() =>
		{
			gate = global::Make.Object<Animator>(null, "Gate");
			FreezePlayerTrap hold = global::Make.Object<FreezePlayerTrap>(null, "HoldCrank");
			hold.freezeTime = -1f;
			crank = global::Make.Object<CrankTrigger>(null, "Crank");
			crank.transform.position = new Vector3(0f, 0f, 3f);
			crank.mecanimControllers = new[] { gate };
			crank.stateName = "Open";
			// With fullTurn at 180 and speed at 0.5, holding the stick for 1.1 s gives t of about
			// 0.5. The crank's yaw is then t × 180, about 90 degrees, and the gate's scrub is
			// expected to equal t.
			crank.fullTurn = 180;
			crank.speed = 0.5f;
			// rubberBand makes t unwind to 0 within 2.5 s of letting go. lockOpen keeps t at 1
			// once a full turn is reached.
			crank.rubberBand = crank.lockOpen = true;
			crank.trapOnFullTurn = opened = global::Make.Object<CountingTrap>(null, "Opened");
			Prompt(hold, crank);
		});
		WalkTo(1.5f);

		Work("MoveX", 1.1f);
		float half = crank.t;
		float yaw = crank.transform.eulerAngles.y, scrubbed = Scrub(gate);
		Engine.RunFor(2.5f);
		float unwound = crank.t;
		Engine.RunFor(0.5f);
		// Holding for 2.5 s at speed 0.5 is enough to reach t = 1. The test expects the trap to
		// fire exactly once and the gate to rest at the end of its state.
		Work("MoveX", 2.5f);
		Engine.RunFor(2f);

		Assert.InRange(half, 0.45f, 0.55f);
		Assert.Equal(half * 180f, yaw, 1);
		Assert.Equal(half, scrubbed, 3);
		Assert.Equal(0f, unwound, 2);
		Assert.Equal(1, opened.on);
		Assert.Equal(1f, crank.t);
		Assert.Equal(1f, Scrub(gate));
		Assert.Null(player.transform.parent);
		Assert.Equal(Player.States.standing, player.state);
	}

	[Fact]
	public void WrappingCrankFiresItsFullTurnWhenTurnedForwardPastIt()
	{
		EnterLevel();
		CrankTrigger crank = null;
		CountingTrap turned = null;
		Engine.Build(() =>
		{
			FreezePlayerTrap hold = global::Make.Object<FreezePlayerTrap>(null, "HoldCrank");
			hold.freezeTime = -1f;
			crank = global::Make.Object<CrankTrigger>(null, "Crank");
			crank.transform.position = new Vector3(0f, 0f, 3f);
			crank.mecanimControllers = new Animator[0];
			crank.speed = 0.5f;
			// With wrapValue set, 2.5 s at speed 0.5 gives 1.25 turns. That fires the full-turn
			// trap once and leaves t near 0.25, inside the checked 0 to 0.3.
			crank.wrapValue = true;
			crank.trapOnFullTurn = turned = global::Make.Object<CountingTrap>(null, "Turned");
			Prompt(hold, crank);
		});
		WalkTo(1.5f);

		Work("MoveX", 2.5f);

		Assert.Equal(1, turned.on);
		Assert.InRange(crank.t, 0f, 0.3f);
	}

	[Fact]
	public void PistonPushedHomeStaysInElseItSpringsBack()
	{
		Player player = EnterLevel();
		ShuntPiston piston = null;
		Animator ram = null;
		CountingTrap compressed = null;
		Engine.Build(() =>
		{
			ram = global::Make.Object<Animator>(null, "Ram");
			piston = global::Make.Object<ShuntPiston>(null, "Piston");
			piston.transform.position = new Vector3(0f, 0f, 4f);
			piston.mecanimControllers = new[] { ram };
			piston.stateName = "Compress";
			piston.trapOnCompress = compressed = global::Make.Object<CountingTrap>(null, "Compressed");
			Prompt(piston);
		});
		WalkTo(1.5f);

		// Holding the stick for 0.6 s is expected to leave t between 0.4 and 0.55.
		Work("MoveY", 0.6f);
		float part = piston.t;
		float scrubbed = Scrub(ram);
		Engine.RunFor(0.5f);
		float waiting = piston.t;
		Engine.RunFor(1.5f);
		float sprung = piston.t;
		// Holding the stick for 1.3 s carries t to 1 or more. The test expects the compress trap
		// to fire once and t to stay there.
		Work("MoveY", 1.3f);
		Engine.RunFor(3f);

		Assert.InRange(part, 0.4f, 0.55f);
		// The ram is scrubbed through an ease rather than linearly. For example, t = 0.5 gives
		// sin(π/4), about 0.707.
		Assert.Equal(Mathf.Sin(part * Mathf.PI / 2f), scrubbed, 3);
		// t is unchanged 0.5 s after letting go. By 2 s it has sprung back to 0 or below.
		Assert.Equal(part, waiting);
		Assert.True(sprung <= 0f);
		Assert.Equal(1, compressed.on);
		Assert.True(piston.t >= 1f);
		Assert.Null(player.transform.parent);
		Assert.Equal(Player.States.standing, player.state);
	}
}

/// <summary>Important braziers counted as they are lit, a flower platform grown by Medeira, and the animation gateway.</summary>
public class GardenPuzzleTests : LevelPlayTest
{
	[Fact]
	public void ImportantBraziersCountTheirLightsTowardsTheStat()
	{
		EnterLevel();
		LightObject[] braziers = new LightObject[4];
		Engine.Build(() =>
		{
			for (int i = 0; i < braziers.Length; i++)
			{
				braziers[i] = global::Make.Object<LightObject>(null, "Brazier" + i);
				braziers[i].transform.position = new Vector3(i * 3f, 0f, 10f);
				// Only the first three braziers are important, so numImportant should read 3 after
				// one frame.
				braziers[i].important = i < 3;
				braziers[i].ppContainer = global::Make.Object(braziers[i].transform, "Flames");
				braziers[i].ppContainer.SetActive(false);
			}
		});
		Engine.Run(1);
		int important = LightObject.numImportant;

		// Lighting the unimportant brazier first does not count: the stat reads 2 after braziers 0
		// and 1 are lit.
		braziers[3].Activate();
		braziers[0].Activate();
		braziers[1].Activate();
		int statAtTwo = CheevoManager.stats[eStats.HighestLightedBranziers];
		braziers[2].Activate();
		braziers[1].Deactivate();
		// Putting out brazier 1 drops the lit count to 2. Activating brazier 0 again, while it is
		// already lit, leaves the count at 2.
		braziers[0].Activate();
		int relit = LightObject.numImportantLit;
		// Turning brazier 2's object off and back on leaves the lit count at 2. The stat keeps its
		// highest value of 3.
		braziers[2].gameObject.SetActive(false);
		braziers[2].gameObject.SetActive(true);

		Assert.Equal(3, important);
		Assert.Equal(2, statAtTwo);
		Assert.Equal(2, relit);
		Assert.Equal(3, CheevoManager.stats[eStats.HighestLightedBranziers]);
		Assert.Equal(2, LightObject.numImportantLit);
		Assert.True(braziers[3].ppContainer.activeSelf);
	}

	[Fact]
	public void MedeirasChannelGrowsTheFlowerPlatformWhichShrinksWhenLeft()
	{
		EnterLevel();
		FlowerPlatform platform = null;
		Animator bud = null;
		Transform[] joints = new Transform[4];
		Material shrinking = new Material("FlowerShrink");
		Engine.Build(() =>
		{
			platform = global::Make.Object(null, "FlowerPlatform", typeof(SoapboxManager), typeof(FlowerPlatform)).GetComponent<FlowerPlatform>();
			platform.transform.position = new Vector3(0f, 0f, 8f);
			global::Make.Object(platform.transform, "Head", typeof(WHeadHeight)).transform.localPosition = Vector3.up * 1.5f;
			bud = global::Make.Object<Animator>(platform.transform, "Bud");
			platform.stemParent = global::Make.Object(platform.transform, "Stem");
			for (int i = 0; i < joints.Length; i++)
				joints[i] = global::Make.Object(platform.stemParent.transform, "Joint" + i).transform;
			Transform path = global::Make.Object<SollaTo>(platform.transform, "GrowPath").transform;
			global::Make.Object(path, "Root").transform.localPosition = Vector3.zero;
			global::Make.Object(path, "Tip").transform.localPosition = new Vector3(0f, 3f, 1f);
			platform.flower = global::Make.Object(platform.transform, "Flower").transform;
			platform.flowerCollision = platform.flower.gameObject.AddComponent<BoxCollider>();
			platform.bulbRen = global::Make.Object<MeshRenderer>(platform.transform, "Bulb");
			platform.normMat = new Material("FlowerNorm");
			platform.shrinkMat = shrinking;
			platform.shrinkSpeed = 1f;
			platform.delayBeforeShrink = 1f;
		});
		SetProgressFlag.SetFlag(eProgressFlags.Warden_MedeiraUnlocked, true);
		// The form switch needs Medeira unlocked. StandInit is then sent to stand the player after
		// the shift.
		Press("SwitchRight");
		Engine.RunFor(2f);
		Player.instance.SendMessage("StandInit");
		Engine.Run(3);

		// Target is held a few frames before Ability, and Ability is held 2 s to grow the
		// platform.
		Rewired.HostInput.Hold("Target");
		Engine.Run(3);
		Rewired.HostInput.Hold("Ability");
		Engine.RunFor(2f);
		float grown = platform.t;
		bool standable = platform.flowerCollision.enabled;
		float scrubbed = bud.GetCurrentAnimatorStateInfo(0).normalizedTime;
		Vector3 flowerAt = platform.flower.position, tipAt = joints[joints.Length - 1].position;
		Rewired.HostInput.Release("Ability");
		Rewired.HostInput.Release("Target");
		Engine.RunFor(0.5f);
		// With delayBeforeShrink at 1, t is expected to stay near its grown value 0.5 s after
		// letting go. Over the next 6 s at shrinkSpeed 1 it should fall to 0.3 or below, and the
		// flower's collider should turn off.
		float held = platform.t;
		Engine.RunFor(6f);

		Assert.Equal(WardenForms.Medeira, Player.instance.wardenForm);
		Assert.Same(shrinking, platform.bulbRen.material);
		Assert.InRange(grown, 0.5f, 1.2f);
		// The bud's speed is expected to be 0, with its state time matching t exactly, so the
		// platform sets the animation position itself rather than letting it play.
		Assert.Equal(grown, scrubbed);
		Assert.Equal(0f, bud.speed);
		Assert.True(standable);
		Assert.True(flowerAt.y > 1f && flowerAt.y < tipAt.y);
		Assert.InRange(held, grown - 0.05f, grown + 0.2f);
		Assert.True(platform.t <= 0.3f);
		Assert.False(platform.flowerCollision.enabled);
	}

	[Fact]
	public void GatewaySwapsItsAnimatorsOnlyWhenItsZonesAreCrossedInTurn()
	{
		Player player = EnterLevel();
		Animator outdoor = null, indoor = null;
		Engine.Build(() =>
		{
			AnimationGateway gateway = global::Make.Object<AnimationGateway>(null, "Gateway");
			// The porch zone lies at 4 and the hall zone at 8, so walking to 11 crosses the porch
			// first and then the hall.
			gateway.outdoorTrigger = Zone<TriggerZone>("Porch", 4f, 2f);
			gateway.indoorTrigger = Zone<TriggerZone>("Hall", 8f, 2f);
			gateway.outdoorAnim = outdoor = global::Make.Object<Animator>(null, "Valley");
			gateway.indoorAnim = indoor = global::Make.Object<Animator>(null, "Halls");
		});

		WalkTo(11f);
		// Crossing inward is expected to set indoor On and outdoor Off, but not outdoor On.
		bool[] inward = { indoor.IsTriggerSet("On"), outdoor.IsTriggerSet("Off"), outdoor.IsTriggerSet("On") };
		// Going back into the hall alone sets no indoor Off. Only reaching the porch afterwards
		// sets outdoor On and indoor Off.
		player.transform.position = new Vector3(0f, 0f, 8f);
		Engine.Run(3);
		bool offAtHall = indoor.IsTriggerSet("Off");
		player.transform.position = new Vector3(0f, 0f, 4f);
		Engine.Run(3);

		Assert.Equal(new[] { true, true, false }, inward);
		Assert.False(offAtHall);
		Assert.True(outdoor.IsTriggerSet("On"));
		Assert.True(indoor.IsTriggerSet("Off"));
	}
}
