/*
 * Drives traps that change objects, mostly by calling Activate and Deactivate directly, then
 * checks the objects those traps touch. HurtableBlock is a test double for IHurtable that sums
 * damage and keeps the last damage type, so the physics traps can be checked for whom they hurt.
 * Intermediate state is sampled into locals, and frames are run only where a trap works over time,
 * through physics, or relies on Unity destroying objects at frame end.
 */
using UnityEngine;
using Xunit;

/// <summary>Something a falling trap can hurt.</summary>
public class HurtableBlock : MonoBehaviour, IHurtable
{
	public int damage;
	public DamageTypes type;

	/// <summary>
	/// Damage is added to a running total rather than replacing it, so several hits show as a sum.
	/// The method returns true for every hit.
	/// </summary>
	public bool Hurt(int damage, DamageTypes type, Vector3 dir, bool fromPlayer = false)
	{
		this.damage += damage;
		this.type = type;
		return true;
	}
}

/// <summary>Traps that switch, destroy, detach, spawn and move objects.</summary>
public class TrapObjectTests : TrapTest
{
	[Fact]
	public void ActiveTrapsSwitchTheirListsAndColliders()
	{
		GameObject bridge = new GameObject("Bridge");
		bridge.SetActive(false);
		GameObject wall = new GameObject("Wall");
		SetObjectsActiveTrap swap = Make<SetObjectsActiveTrap>("Swap");
		swap.objectsOn = new[] { bridge };
		swap.objectsOff = new[] { wall };
		SendMessageTrap remote = Make<SendMessageTrap>("Remote");
		// Activating Remote sends Activate to Swap's object, so the swap runs by message.
		remote.sendTarget = swap.gameObject;
		remote.functionName = "Activate";
		GameObject banner = new GameObject("Banner");
		banner.SetActive(false);
		SetObjectsActiveTrap raise = Make<SetObjectsActiveTrap>("Raise");
		raise.objectsOn = new[] { banner };
		raise.objectsOff = new GameObject[0];
		// With onlyActivate set, the later Deactivate leaves the banner on, as the asserts show.
		raise.onlyActivate = true;
		BoxCollider gate = Make<BoxCollider>("Gate");
		DisableColliderTrap open = Make<DisableColliderTrap>("Open");
		open.colliders = new Collider[] { gate };

		remote.Activate();
		bool[] afterMessage = { bridge.activeSelf, wall.activeSelf };
		// Deactivating the swap reverses both of its lists: the bridge goes off and the wall comes
		// back on.
		swap.Deactivate();
		raise.Deactivate();
		open.Activate();
		bool gateAfterActivate = gate.enabled;
		open.Deactivate();

		Assert.Equal(new[] { true, false }, afterMessage);
		Assert.False(bridge.activeSelf);
		Assert.True(wall.activeSelf);
		Assert.True(banner.activeSelf);
		Assert.False(gateAfterActivate);
		Assert.True(gate.enabled);
	}

	[Fact]
	public void TrapsDestroyDetachAndSpawnObjects()
	{
		GameObject rubble = new GameObject("Rubble");
		DestroyGameObjectTrap clear = Make<DestroyGameObjectTrap>("Clear");
		clear.target = rubble.transform;
		Transform tree = new GameObject("Tree").transform;
		Transform cage = new GameObject("Cage").transform;
		cage.SetParent(tree);
		DeParentTrap bird = Make<DeParentTrap>("Bird", cage);
		// With deleteParent set, the bird moves up to the tree, and the cage it left is destroyed.
		bird.deleteParent = true;
		Transform shelf = new GameObject("Shelf").transform;
		shelf.SetParent(tree);
		Transform vase = new GameObject("Vase").transform;
		vase.SetParent(shelf);
		DeParentTrap push = Make<DeParentTrap>("Push");
		push.overrideObject = vase;
		// sendToRoot detaches the override target, the vase, completely, while its old parent, the
		// shelf, stays.
		push.sendToRoot = true;
		GameObject hat = new GameObject("Crown");
		hat.AddComponent<Rigidbody>().useGravity = false;
		Transform head = new GameObject("Head").transform;
		head.position = new Vector3(0f, 2f, 0f);
		InstantiateTrap crown = Make<InstantiateTrap>("Crowning");
		crown.toSpawnObject = hat;
		crown.parentObject = head.gameObject;
		// With hat set, the clone is expected under the head at the head's position and kinematic,
		// so it rides along.
		crown.hat = true;
		InstantiateTrap spawner = Make<InstantiateTrap>("Spawner");
		spawner.transform.position = new Vector3(3f, 0f, 0f);
		spawner.toSpawnObject = new GameObject("Coin");

		clear.Activate();
		bird.Activate();
		push.Activate();
		crown.Activate();
		spawner.Activate();
		// One frame is run because Unity carries out Destroy at the end of the frame.
		Engine.Run(1);

		Assert.True(rubble == null);
		Assert.Same(tree, bird.transform.parent);
		Assert.True(cage == null);
		Assert.Null(vase.parent);
		Assert.False(shelf == null);
		Transform worn = head.FindChild("Crown(Clone)");
		Assert.NotNull(worn);
		Assert.Equal(head.position, worn.position);
		Assert.True(worn.GetComponent<Rigidbody>().isKinematic);
		Assert.Equal(new Vector3(3f, 0f, 0f), GameObject.Find("Coin(Clone)").transform.position);
	}

	[Fact]
	public void PlatformsAndTweensMoveAndTurn()
	{
		Transform end = new GameObject("End").transform;
		end.position = new Vector3(0f, 0f, 10f);
		MovingPlatform lift = Make<MovingPlatform>("Lift");
		lift.GetComponent<Rigidbody>().isKinematic = true;
		lift.nodes = new[] { end };
		lift.speed = 2f;
		// The lift runs one way to its single node and is expected to stop there deactivated. The
		// looping ferry reaches z 10 by 0.7 s and is back at 0 by 1.7 s, after its 0.5 s wait.
		lift.startActivated = true;
		Transform far = new GameObject("Far").transform;
		far.position = new Vector3(5f, 0f, 10f);
		MovingPlatform ferry = Make<MovingPlatform>("Ferry");
		ferry.GetComponent<Rigidbody>().isKinematic = true;
		ferry.transform.position = new Vector3(5f, 0f, 0f);
		ferry.nodes = new[] { far };
		ferry.speed = 2f;
		ferry.startActivated = true;
		ferry.looping = true;
		ferry.waitDelay = 0.5f;
		RotatingPlatform turn = Make<RotatingPlatform>("Turn");
		turn.rotationAmount = 90f;
		SollaTo path = null;
		Engine.Build(() =>
		{
			path = Make<SollaTo>("Path");
			path.time = 1f;
			// The path runs along +x and then along -z, ending at (4,0,-14), where the cart must
			// arrive within 1.7 s.
			Vector3[] nodes = { new Vector3(0f, 0f, -10f), new Vector3(4f, 0f, -10f), new Vector3(4f, 0f, -14f) };
			foreach (Vector3 node in nodes)
			{
				Transform t = new GameObject("Node").transform;
				t.SetParent(path.transform);
				t.position = node;
			}
		});
		GameObject cart = new GameObject("Cart");
		cart.transform.position = new Vector3(0f, 0f, -10f);
		MoveAlongTweenTrap ride = Make<MoveAlongTweenTrap>("Ride");
		ride.tween = path;
		ride.objectToMove = cart;

		turn.Activate();
		// Two activations followed by one deactivation must leave the platform at 90 degrees of
		// yaw.
		turn.Activate();
		turn.Deactivate();
		ride.Activate();
		GameObject guard = new GameObject("Guard");
		guard.transform.position = new Vector3(4f, 0f, -10f);
		// The guard stands on the path's second node at (4,0,-10). Facing back (-z) is expected,
		// which is the direction of the next leg toward (4,0,-14).
		path.LookTo(guard);
		Engine.RunFor(0.7f);
		float ferryOut = ferry.pos.z;
		Engine.RunFor(1f);

		Assert.Equal(90f, turn.transform.eulerAngles.y, 2);
		Assert.Equal(10f, ferryOut, 0);
		Assert.Equal(0f, ferry.pos.z, 0);
		Assert.Equal(10f, lift.pos.z, 1);
		Assert.False(lift.activated);
		Assert.True((cart.transform.position - new Vector3(4f, 0f, -14f)).magnitude < 0.01f);
		Assert.True(Vector3.Angle(Vector3.back, guard.transform.forward) < 0.1f);
	}

	[Fact]
	public void RotateTrapSnapsToARotationOrTurnsFlatToFaceAPoint()
	{
		Transform marker = new GameObject("Marker").transform;
		// The marker is pitched 30 and yawed 90. The instant snap copies this rotation, so the
		// statue ends facing +x.
		marker.rotation = Quaternion.Euler(30f, 90f, 0f);
		Transform statue = new GameObject("Statue").transform;
		RotateObjectTrap snap = Make<RotateObjectTrap>("Snap");
		snap.objectToRotate = statue;
		snap.toThisRotation = marker;
		snap.instant = true;
		Transform head = new GameObject("Head").transform;
		Transform bird = new GameObject("Bird").transform;
		// The bird is up and to the right. The head is expected to end facing flat along +x with
		// no tilt, and to have turned between 20 and 70 degrees after 0.15 s.
		bird.position = new Vector3(5f, 3f, 0f);
		RotateObjectTrap look = Make<RotateObjectTrap>("Look");
		look.objectToRotate = head;
		look.faceThisPoint = bird;

		snap.Activate();
		look.Activate();
		Engine.RunFor(0.15f);
		float turnedEarly = Vector3.Angle(Vector3.forward, head.forward);
		Engine.RunFor(0.5f);

		Assert.True(Vector3.Angle(Vector3.right, statue.forward) < 0.1f);
		Assert.InRange(turnedEarly, 20f, 70f);
		Assert.True(Vector3.Angle(Vector3.right, head.forward) < 0.1f);
		// Once the turn has finished, the facing is reset by hand, and two more frames must not
		// turn it again.
		head.forward = Vector3.forward;
		Engine.Run(2);
		Assert.True(Vector3.Angle(Vector3.forward, head.forward) < 0.1f);
	}

	[Fact]
	public void CurveAndBounceTrapsDriveTheirPropertiesAlongTheirCurves()
	{
		CurveTrap grow = null, spin = null, glow = null, sparks = null;
		BouncyTrap bounce = null;
		Engine.Build(() =>
		{
			grow = Make<CurveTrap>("Grow");
			// Grow starts at y 3 with scaleY off, so only x and z follow the curve to 2 while y
			// stays at 3.
			grow.transform.localScale = new Vector3(1f, 3f, 1f);
			grow.curve = global::Make.Curve(0f, 1f, 1f, 2f);
			grow.scaleY = false;
			grow.curveTimeScale = 2f;
			spin = Make<CurveTrap>("Spin");
			spin.type = CurveTrap.Type.RotY;
			spin.curve = global::Make.Curve(0f, 0f, 1f, 90f);
			glow = Make<CurveTrap>("Glow");
			glow.gameObject.AddComponent<MeshRenderer>();
			glow.type = CurveTrap.Type.MatFloatProperty;
			glow.matProperty = "_Glow";
			glow.curve = global::Make.Curve(0f, 0f, 1f, 1f);
			// The curve ends at 1, and a magnitude scale of 4 gives a final _Glow of 4.
			glow.curveMagnitudeScale = 4f;
			sparks = Make<CurveTrap>("Sparks");
			Make<ParticleSystem>("Fx", sparks.transform);
			sparks.type = CurveTrap.Type.ShurikenEmitRate;
			sparks.curve = global::Make.Curve(0f, 0f, 1f, 50f);
			bounce = Make<BouncyTrap>("Bounce");
			// At the half second the x/z curve peaks at 2 and the y curve dips to 0.5, and both
			// return to 1 at the end. The midway sample is therefore expected above 1.5 in x and
			// below 0.75 in y.
			bounce.xzBounce = global::Make.Curve(0f, 1f, 0.5f, 2f, 1f, 1f);
			bounce.yBounce = global::Make.Curve(0f, 1f, 0.5f, 0.5f, 1f, 1f);
		});
		Engine.Run(1);
		CurveTrap[] curves = { grow, spin, glow, sparks };
		ParticleSystem fx = sparks.GetComponentInChildren<ParticleSystem>();

		foreach (CurveTrap c in curves)
			c.Activate();
		bounce.Activate();
		Engine.RunFor(0.5f);
		float spinMidway = spin.transform.eulerAngles.y;
		Vector3 bounceMidway = bounce.transform.localScale;
		Engine.RunFor(0.6f);

		Assert.InRange(spinMidway, 35f, 55f);
		Assert.True(bounceMidway.x > 1.5f && bounceMidway.y < 0.75f);
		Assert.Equal(Vector3.one, bounce.transform.localScale);
		Assert.Equal(new Vector3(2f, 3f, 2f), grow.transform.localScale);
		Assert.Equal(90f, spin.transform.eulerAngles.y, 2);
		Assert.Equal(4f, glow.GetComponent<Renderer>().material.GetFloat("_Glow"));
		Assert.Equal(50f, fx.emissionRate.constantMax);

		// Deactivation is expected to run each curve back to its start: scale 1, yaw 0, glow 0 and
		// emission 0.
		foreach (CurveTrap c in curves)
			c.Deactivate();
		Engine.RunFor(1.1f);

		Assert.Equal(new Vector3(1f, 3f, 1f), grow.transform.localScale);
		Assert.Equal(0f, spin.transform.eulerAngles.y, 2);
		Assert.Equal(0f, glow.GetComponent<Renderer>().material.GetFloat("_Glow"));
		Assert.Equal(0f, fx.emissionRate.constantMax);
	}

	[Fact]
	public void PhysicsTrapsDropToHurtAndBlastBodiesAway()
	{
		HurtableBlock anvil = Make<HurtableBlock>("Anvil");
		anvil.gameObject.AddComponent<BoxCollider>();
		PhysicsTrap rock = Make<PhysicsTrap>("Rock");
		rock.gameObject.AddComponent<BoxCollider>();
		// While kinematic, the rock is held at y 3 until activation; heldAt checks that it did not
		// fall early.
		rock.GetComponent<Rigidbody>().isKinematic = true;
		rock.transform.position = new Vector3(0f, 3f, 0f);
		ExplosiveForceTrap blast = Make<ExplosiveForceTrap>("Blast");
		blast.transform.position = new Vector3(20f, 0f, 0f);
		Rigidbody near = Make<Rigidbody>("Near");
		near.transform.position = new Vector3(23f, 0f, 0f);
		Rigidbody far = Make<Rigidbody>("Far");
		far.transform.position = new Vector3(40f, 0f, 0f);
		near.useGravity = far.useGravity = false;
		blast.rbs = new[] { near, far };
		HurtableBlock bird = Make<HurtableBlock>("Bird");
		bird.gameObject.AddComponent<BoxCollider>();
		Rigidbody wings = bird.gameObject.AddComponent<Rigidbody>();
		wings.useGravity = false;
		// The bird moves left at 5 units/s from x 2 toward the rock, and the asserts expect it to
		// take no damage.
		wings.velocity = Vector3.right * -5f;
		bird.transform.position = new Vector3(2f, 3f, 0f);
		Engine.RunFor(0.5f);
		float heldAt = rock.pos.y;

		rock.Activate();
		blast.Activate();
		Engine.RunFor(1.5f);
		HurtableBlock shin = Make<HurtableBlock>("Shin");
		shin.gameObject.AddComponent<BoxCollider>();
		// The shin is placed beside the rock after it has settled, and a resting rock is expected
		// to do no damage.
		shin.transform.position = rock.pos + new Vector3(0.9f, 0f, 0f);
		Engine.Run(3);

		Assert.Equal(3f, heldAt);
		Assert.Equal(1f, rock.pos.y, 2);
		// The anvil is a unit box at the origin, so its top is at 0.5, and the rock's unit box
		// rests at y 1. The landing is expected to deal 15 smash damage.
		Assert.Equal(15, anvil.damage);
		Assert.Equal(DamageTypes.smash, anvil.type);
		Assert.Equal(0, bird.damage + shin.damage);
		Assert.True(near.velocity.x > 0f);
		// Far is 20 units from the blast and stays still, while near, 3 units away, is pushed
		// toward +x.
		Assert.Equal(Vector3.zero, far.velocity);
	}
}
