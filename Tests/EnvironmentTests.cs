/*
 * Checks level surfaces and props, mostly without a level loaded: platforms that move, turn, bob
 * or push, water that floats bodies, and foliage, footprints and a bird that react over time.
 * Platform builds a kinematic trigger-box MovingPlatform with a single destination node, and Rider
 * builds a bare CharacterController. Tests step the engine by fixed frames or seconds and then
 * assert positions, rotations or lifetimes. Theories repeat a test at two frame lengths, so the
 * checked outcome must not depend on frame rate.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Surfaces that carry what stands on them, water, and foliage and props.</summary>
public class EnvironmentTests : GameTest
{
	/// <summary>
	/// A frame length of 0.02 s, fifty frames a second, so 75 frames is 1.5 s and 150 frames is 3
	/// s.
	/// </summary>
	const float Fixed = 0.02f;

	/// <summary>A kinematic platform with a trigger box of the size, moving to the node at the speed once started.</summary>
	static MovingPlatform Platform(string name, Vector3 from, Vector3 to, float speed, Vector3 size)
	{
		GameObject go = new GameObject(name);
		go.transform.position = from;
		go.AddComponent<BoxCollider>().size = size;
		go.GetComponent<BoxCollider>().isTrigger = true;
		MovingPlatform platform = go.AddComponent<MovingPlatform>();
		// The Rigidbody is read straight after MovingPlatform is added, so adding that component
		// must bring a Rigidbody with it.
		platform.GetComponent<Rigidbody>().isKinematic = true;
		platform.nodes = new[] { new GameObject(name + "Node").transform };
		platform.nodes[0].position = to;
		platform.speed = speed;
		// startActivated sets the platform off on its first frame, without a trap.
		platform.startActivated = true;
		return platform;
	}

	static CharacterController Rider(string name, Vector3 at)
	{
		CharacterController cc = Make<CharacterController>(name);
		// Placed at y = 1.4, the rider starts just above a unit-tall box centred at the origin.
		cc.transform.position = at;
		return cc;
	}

	[Theory, InlineData(Fixed), InlineData(0.01f)]
	public void PlatformCarriesTheControllerStandingOnIt(float frame)
	{
		MovingPlatform platform = null;
		CharacterController rider = null;
		Engine.Build(() =>
		{
			platform = Platform("Ferry", Vector3.zero, new Vector3(6f, 0f, 0f), 0.5f, new Vector3(4f, 1f, 4f));
			platform.gameObject.AddComponent<CCPlatformHandler>();
			rider = Rider("Rider", new Vector3(0f, 1.4f, 0f));
		});

		// Three seconds are enough for the one-way trip. At both frame lengths, a non-looping
		// platform is expected to deactivate at its node and the rider to end at the same x, to
		// two places.
		Engine.RunFor(3f, frame);

		Assert.Equal(6f, platform.transform.position.x, 3);
		Assert.False(platform.activated);
		Assert.Equal(6f, rider.transform.position.x, 2);
	}

	[Fact]
	public void LoopingPlatformWaitsAtItsNodeThenGoesBack()
	{
		MovingPlatform platform = null;
		Engine.Build(() =>
		{
			platform = Platform("Shuttle", Vector3.zero, new Vector3(0f, 0f, 4f), 1f, Vector3.one);
			platform.looping = true;
			platform.waitDelay = 1f;
		});

		// By 1.5 s the platform sits at its node, in its one-second wait. After 50 more frames,
		// one second, looping carries it back partway, to z between 1.5 and 2.5.
		Engine.Run(75, Fixed);
		float waiting = platform.transform.position.z;
		Engine.Run(50, Fixed);

		Assert.Equal(4f, waiting, 1);
		Assert.True(platform.activated);
		Assert.InRange(platform.transform.position.z, 1.5f, 2.5f);
	}

	[Fact]
	public void DownOnlyHandlerCarriesRidersDownButNotUp()
	{
		CharacterController sinking = null, left = null;
		Engine.Build(() =>
		{
			// Both platforms have downOnly handlers: Down sinks by 2 and Up rises by 2.
			Platform("Down", Vector3.zero, new Vector3(0f, -2f, 0f), 0.5f, new Vector3(2f, 1f, 2f)).gameObject.AddComponent<CCPlatformHandler>().downOnly = true;
			Platform("Up", new Vector3(10f, 0f, 0f), new Vector3(10f, 2f, 0f), 0.5f, new Vector3(2f, 1f, 2f)).gameObject.AddComponent<CCPlatformHandler>().downOnly = true;
			sinking = Rider("Sinking", new Vector3(0f, 1.4f, 0f));
			left = Rider("Left", new Vector3(10f, 1.4f, 0f));
		});

		// Over 3 s the rider on Down follows it the full 2 units, from 1.4 to about -0.6. The
		// rider on Up stays at 1.4.
		Engine.Run(150, Fixed);

		Assert.Equal(-0.6f, sinking.transform.position.y, 1);
		Assert.Equal(1.4f, left.transform.position.y, 1);
	}

	[Fact]
	public void RisingPlatformLiftsOnlyThePlayer()
	{
		CharacterController player = null, bystander = null;
		Engine.Build(() =>
		{
			// This platform has no CCPlatformHandler, so any lift comes from the platform itself.
			// Over 2 s only the rider tagged Player rises, by the platform's 2 units from 1.4 to
			// 3.4, while the other rider stays at 1.4.
			Platform("Lift", Vector3.zero, new Vector3(0f, 2f, 0f), 0.5f, new Vector3(4f, 1f, 2f));
			player = Rider("Player", new Vector3(-1f, 1.4f, 0f));
			player.tag = "Player";
			bystander = Rider("Bystander", new Vector3(1f, 1.4f, 0f));
		});

		Engine.Run(100, Fixed);

		Assert.Equal(3.4f, player.transform.position.y, 1);
		Assert.Equal(1.4f, bystander.transform.position.y, 3);
	}

	[Fact]
	public void RotatingPlatformTurnsItsChildrenByItsAmountEachCall()
	{
		RotatingPlatform turntable = Make<RotatingPlatform>("Turntable");
		turntable.rotationAmount = 90f;
		Transform step = new GameObject("Step").transform;
		step.SetParent(turntable.transform, false);
		step.localPosition = new Vector3(2f, 0f, 0f);

		// Each Activate turns the platform rotationAmount about y, and Deactivate turns it back
		// one step. A child at local (2,0,0) reaches (-2,0,0) after two activations and (0,0,-2)
		// after the deactivation.
		turntable.Activate();
		turntable.Activate();
		Vector3 twice = step.position;
		turntable.Deactivate();

		Assert.True((twice - new Vector3(-2f, 0f, 0f)).magnitude < 1e-3f);
		Assert.True((step.position - new Vector3(0f, 0f, -2f)).magnitude < 1e-3f);
	}

	[Fact]
	public void BobbingPlatformDipsWhileStoodOnAndRisesAgain()
	{
		// Both platforms start kinematic at y = 5. Only stood receives PlayerHit.
		BobbingPlatform stood = Make<BobbingPlatform>("Stood");
		BobbingPlatform free = Make<BobbingPlatform>("Free");
		foreach (BobbingPlatform p in new[] { stood, free })
		{
			p.GetComponent<Rigidbody>().isKinematic = true;
			p.transform.position = new Vector3(0f, 5f, 0f);
		}
		float stoodHigh = float.MinValue, freeHigh = float.MinValue, freeLow = float.MaxValue, leftHigh = float.MinValue;

		// A player standing on it calls PlayerHit every frame (Player.OnControllerColliderHit, by its tag).
		for (int frame = 0; frame < 60 * 15; frame++)
		{
			stood.PlayerHit();
			Engine.Step();
			// Frames before 60 * 8 are skipped, so the extremes come only from the later part of
			// the run.
			if (frame < 60 * 8)
				continue;
			stoodHigh = System.Math.Max(stoodHigh, stood.transform.position.y);
			freeHigh = System.Math.Max(freeHigh, free.transform.position.y);
			freeLow = System.Math.Min(freeLow, free.transform.position.y);
		}
		// After eight seconds with no PlayerHit, the next frames record how high the released
		// platform climbs.
		Engine.RunFor(8f);
		for (int frame = 0; frame < 60 * 7; frame++)
		{
			Engine.Step();
			leftHigh = System.Math.Max(leftHigh, stood.transform.position.y);
		}

		// The component sets the object's tag itself. Free bobs about 0.4 either side of 5. Stood
		// peaks only between 4.3 and 4.5, and once left it climbs back above 5.3.
		Assert.Equal("Entities/BobbingPlatform", stood.tag);
		Assert.InRange(freeLow, 4.59f, 4.65f);
		Assert.InRange(freeHigh, 5.35f, 5.41f);
		Assert.InRange(stoodHigh, 4.3f, 4.5f);
		Assert.InRange(leftHigh, 5.3f, 5.41f);
	}

	[Fact]
	public void ConveyorBeltPushesControllersAtAFifthOfItsSpeedAndStaysPut()
	{
		ConveyorBelt belt = null;
		CharacterController rider = null;
		Engine.Build(() =>
		{
			GameObject go = new GameObject("Belt");
			go.AddComponent<BoxCollider>().size = new Vector3(2f, 1f, 10f);
			go.GetComponent<BoxCollider>().isTrigger = true;
			belt = go.AddComponent<ConveyorBelt>();
			belt.speed = 5f;
			rider = Rider("Rider", new Vector3(0f, 1.4f, -3f));
		});

		// In one second the rider moves from z = -3 to -2. That is one unit, a fifth of the belt's
		// speed of 5. The belt itself stays at the origin with a kinematic Rigidbody.
		Engine.Run(50, Fixed);

		Assert.Equal(-2f, rider.transform.position.z, 1);
		Assert.Equal(Vector3.zero, belt.transform.position);
		Assert.True(belt.GetComponent<Rigidbody>().isKinematic);
	}

	[Fact]
	public void ConveyorZonePushesEachKindOfMoverButNotWeapons()
	{
		CharacterController walker = null;
		Rigidbody crate = null;
		Transform pebble = null, sword = null;
		Engine.Build(() =>
		{
			GameObject zone = new GameObject("Zone");
			zone.AddComponent<BoxCollider>().size = new Vector3(20f, 4f, 20f);
			zone.GetComponent<BoxCollider>().isTrigger = true;
			zone.AddComponent<Rigidbody>().isKinematic = true;
			// The zone pushes along +z at 2. Each mover sits at a different x inside it.
			zone.AddComponent<ConveyorZone>().pushSpeed = 2f;
			walker = Rider("Walker", new Vector3(-6f, 0f, 0f));
			crate = Make<BoxCollider>("Crate").gameObject.AddComponent<Rigidbody>();
			crate.useGravity = false;
			crate.transform.position = new Vector3(-2f, 0f, 0f);
			pebble = Make<BoxCollider>("Pebble").transform;
			pebble.position = new Vector3(2f, 0f, 0f);
			sword = Make<BoxCollider>("Sword").transform;
			sword.position = new Vector3(6f, 0f, 0f);
			sword.gameObject.layer = (int)WardenLayers.WeaponCollide;
		});

		Engine.Run(50, Fixed);

		// In one second the controller gains only 0.4, a fifth of the push. The gravity-free crate
		// and the body-less pebble each move about 2. The sword, on the WeaponCollide layer, stays
		// at 0.
		Assert.Equal(0.4f, walker.transform.position.z, 1);
		Assert.InRange(crate.position.z, 1.85f, 2.05f);
		Assert.Equal(2f, pebble.position.z, 1);
		Assert.Equal(0f, sword.position.z);
	}

	/// <summary>
	/// Run at a 60th and a tenth of a second per frame, so floating must hold at both frame
	/// lengths.
	/// </summary>
	[Theory, InlineData(1f / 60f), InlineData(0.1f)]
	public void BodyFallsInAndFloatsAtItsWaterLevelButRestsWhilePaused(float frame)
	{
		Buoyancy log = Make<Buoyancy>("Log");
		log.waterLevel = 10f;
		log.transform.position = new Vector3(0f, 15f, 0f);
		Rigidbody rb = log.GetComponent<Rigidbody>();

		// After falling from 15 into water at 10, the log settles between 9.6 and 10.8 within 40
		// s, with its drag expected at 1.
		Engine.RunFor(40f, frame);
		float floating = log.transform.position.y;
		// With timeScale at 0, the velocity must stay exactly as it was across 30 frames.
		Time.timeScale = 0f;
		Vector3 paused = rb.velocity;
		Engine.Run(30);

		Assert.Equal(1f, rb.drag);
		Assert.InRange(floating, 9.6f, 10.8f);
		Assert.Equal(paused, rb.velocity);
	}

	[Fact]
	public void BodyRisesToTheZoneSurfaceAndSplashesButNotInOtherTriggers()
	{
		BuoyancyV2 cork = null, stone = null;
		Engine.Build(() =>
		{
			// Only the pond carries a BuoyancyZone. The puddle is an equal trigger 50 units away
			// that has none.
			BoxCollider pond = Make<BuoyancyZone>("Pond").gameObject.AddComponent<BoxCollider>();
			pond.size = new Vector3(20f, 20f, 20f);
			pond.isTrigger = true;
			BoxCollider puddle = Make<BoxCollider>("Puddle");
			puddle.size = new Vector3(20f, 20f, 20f);
			puddle.isTrigger = true;
			puddle.transform.position = new Vector3(50f, 0f, 0f);
			cork = Make<BoxCollider>("Cork").gameObject.AddComponent<BuoyancyV2>();
			cork.transform.position = new Vector3(0f, -4f, 0f);
			stone = Make<BoxCollider>("Stone").gameObject.AddComponent<BuoyancyV2>();
			stone.transform.position = new Vector3(50f, -4f, 0f);
		});

		// Entering the pond spawns more than one WaterSplash within 2 s. Ten seconds later the
		// cork, started at y = -4, floats between -1 and 0.5, while the stone in the plain trigger
		// has sunk below -20.
		Engine.RunFor(2f);
		Assert.True(Engine.LiveObjects().Count(o => o.name == "WaterSplash") > 1);
		Engine.RunFor(10f);

		Assert.InRange(cork.transform.position.y, -1f, 0.5f);
		Assert.True(stone.transform.position.y < -20f);
	}

	[Fact]
	public void GrassBendsAwayFromWhatStandsInItAndSwingsUprightWhenLeft()
	{
		Player player = EnterLevel();
		Transform blades = null;
		Rigidbody foot = null;
		Engine.Build(() =>
		{
			BoxCollider grass = Make<BoxCollider>("Grass");
			grass.isTrigger = true;
			grass.size = new Vector3(4f, 4f, 4f);
			// The grass sits 6 above the player so the player stays out of it. The gravity-free
			// foot starts 1.6 from its centre, inside the 4-wide box.
			grass.transform.position = player.pos + new Vector3(0f, 6f, 0f);
			grass.gameObject.AddComponent<GrassRuffle>();
			blades = Make<MeshRenderer>("Blades", grass.transform).transform;
			foot = Make<BoxCollider>("Foot").gameObject.AddComponent<Rigidbody>();
			foot.useGravity = false;
			foot.position = grass.transform.position + new Vector3(1.6f, 0f, 0f);
		});
		// Two frames register the foot in the trigger before it moves 0.8 toward the centre. A
		// second later the blades lean 20 to 30 degrees.
		Engine.Run(2);
		foot.position -= new Vector3(0.8f, 0f, 0f);
		Engine.RunFor(1f);
		float bent = Quaternion.Angle(Quaternion.identity, blades.rotation);
		// Moving the foot 10 units out leaves the trigger. Within half a second the blades are
		// upright again, to within a degree.
		foot.position += new Vector3(10f, 0f, 0f);
		Engine.RunFor(0.5f);

		Assert.InRange(bent, 20f, 30f);
		Assert.Equal(0f, Quaternion.Angle(Quaternion.identity, blades.rotation), 1);
	}

	[Fact]
	public void CutFlowerIsThrownUpSpinningAndRemovedAfterItsLife()
	{
		GameObject go = new GameObject("Flower");
		Rigidbody rb = go.AddComponent<Rigidbody>();
		FlopFlower flower = go.AddComponent<FlopFlower>();
		flower.life = 1f;
		flower.liftStrength = 300f;

		// After 0.1 s the flower has risen and is spinning. After its one-second life it is
		// destroyed, so Unity's equality reports it as null.
		Engine.RunFor(0.1f);
		float height = go.transform.position.y;
		Vector3 spin = rb.angularVelocity;
		Engine.RunFor(1f);

		Assert.True(height > 0.1f);
		Assert.NotEqual(Vector3.zero, spin);
		Assert.True(go == null);
	}

	[Fact]
	public void MushroomTurnsWithinItsAmountAndGoesAfterItsLifeOnceEntered()
	{
		FlopMushrooms mushroom = Make<BoxCollider>("Mushroom").gameObject.AddComponent<FlopMushrooms>();
		mushroom.GetComponent<BoxCollider>().isTrigger = true;
		mushroom.life = 1f;
		mushroom.rotationAmount = 30f;
		// One frame lets the mushroom apply its turn, which must stay within rotationAmount of
		// forward.
		Engine.Run(1);
		float turned = Vector3.Angle(mushroom.transform.forward, Vector3.forward);

		// A gravity-free body with a box at the origin enters the trigger. At 0.5 s the mushroom
		// still exists with its collider off, and by 1.1 s its one-second life has removed it.
		Rigidbody foot = Make<Rigidbody>("Foot");
		foot.useGravity = false;
		foot.gameObject.AddComponent<BoxCollider>();
		Engine.RunFor(0.5f);
		bool stoodAfterHalf = mushroom != null;
		bool closed = !mushroom.GetComponent<BoxCollider>().enabled;
		Engine.RunFor(0.6f);

		Assert.InRange(turned, 0f, 30f);
		Assert.True(stoodAfterHalf);
		Assert.True(closed);
		Assert.True(mushroom == null);
	}

	[Fact]
	public void WalkerLeavesAlternatingPrintsOnTheGroundThatFadeAndVanish()
	{
		// The flag is set around the prefab's creation so the prefab is built as an asset.
		// Footprinter then places copies of it.
		Engine.buildingAsset = true;
		GameObject prefab = new GameObject("Print");
		prefab.AddComponent<MeshRenderer>();
		prefab.AddComponent<Footprint>().lifetime = 3f;
		Engine.buildingAsset = false;
		BoxCollider ground = Make<BoxCollider>("Ground");
		ground.size = new Vector3(10f, 1f, 100f);
		ground.transform.position = new Vector3(0f, -0.5f, 0f);
		Footprinter knight = Make<Footprinter>("Knight");
		knight.footprintPrefab = prefab;
		knight.transform.position = new Vector3(0f, 1f, 0f);

		// Moving 0.1 per frame, the walker covers 10 units in 100 frames.
		for (int frame = 0; frame < 100; frame++)
		{
			Engine.Step();
			knight.transform.position += Vector3.forward * 0.1f;
		}
		Transform[] prints = GameObject.Find("Footprints").transform.Cast<Transform>().ToArray();
		Color faded = prints[0].GetComponent<Renderer>().material.GetColor("_Tint");
		Engine.RunFor(3f);

		// Four or five prints over 10 units means about one every 2. They alternate 0.15 left and
		// right of the path and lie at y = 0.1, just above the ground's top at 0, facing the walk.
		// The oldest print is partly faded when the walk ends, and 3 s later, their lifetime, all
		// are gone.
		Assert.InRange(prints.Length, 4, 5);
		for (int i = 0; i < prints.Length; i++)
		{
			Assert.Equal(i % 2 == 0 ? -0.15f : 0.15f, prints[i].position.x, 3);
			Assert.Equal(0.1f, prints[i].position.y, 3);
			Assert.True(Vector3.Angle(prints[i].forward, Vector3.forward) < 0.1f);
		}
		Assert.True(prints[1].position.z > prints[0].position.z + 1.9f);
		Assert.InRange(faded.a, 0.1f, 0.9f);
		Assert.Empty(GameObject.Find("Footprints").transform.Cast<Transform>());
	}

	[Fact]
	public void BirdStartsAnimatingWithinASecondAndDropsItsController()
	{
		BirdSpriteController bird = Make<BirdSpriteController>("Bird");
		Animator animator = bird.gameObject.AddComponent<Animator>();
		animator.enabled = false;

		// After one frame the animator is still off. Within 1.05 s more it is on, and the bird
		// controller has removed itself.
		Engine.Run(1);
		bool early = animator.enabled;
		Engine.RunFor(1.05f);

		Assert.False(early);
		Assert.True(animator.enabled);
		Assert.Null(animator.GetComponent<BirdSpriteController>());
	}
}
