/*
 * Checks what the player does in the world and across level loads: first-person look, torch, hat,
 * spawn points, campfire rest, fire pot hover, head look-at and combat music threat. The
 * constructor clears the shared statics these tests touch. LoadNextLevel registers the scenes and
 * wraps Engine.sceneBuilder so a test can add objects while the next level is built, then loads it
 * by name and runs one frame. Tests enter a level, set flags or build objects, drive input, and
 * assert player state, positions, animator values, HUD lights or music levels.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using SolriVia;
using Xunit;

/// <summary>
/// The player a level scene holds: first-person look, the torch and the hat, entering a level
/// at a spawn point or resting from a campfire, the Bitt hover, the head's look at points of interest and the
/// combat music's threat.
/// </summary>
public class PlayerWorldTests : GameTest
{
	const string NextLevel = "01-1-IntroForest-FireShrine";

	/// <summary>
	/// xUnit runs this before each test, clearing the pause flag and the static enemy and fire pot
	/// lists.
	/// </summary>
	public PlayerWorldTests()
	{
		CamRig.gamePaused = false;
		EnemyScript.enemies.Clear();
		MeretianSoldierScript.meretians.Clear();
		FireFunnelPot.firePots.Clear();
	}

	/// <summary>Loads the next level as a level transition does, with the objects the level adds to what every level holds.</summary>
	static void LoadNextLevel(Action<string> addToScene = null)
	{
		Scenes.Register();
		// The builder in place is captured and called first, so the added objects join a level
		// that is already complete; the wrapper stays installed after the load.
		Action<string> build = Engine.sceneBuilder;
		Engine.sceneBuilder = name =>
		{
			build(name);
			if (addToScene != null)
				addToScene(name);
		};
		SceneManager.LoadScene(NextLevel);
		Engine.Run(1);
	}

	[Fact]
	public void LookGoesFirstPersonUntilPressedAgainThenFacesTheView()
	{
		Player player = EnterLevel();
		Camera cam = Camera.main;

		Rewired.HostInput.Press("Look");
		Engine.RunFor(0.5f);
		Assert.Equal(CamRig.States.firstperson, CamRig.instance.state);
		Assert.Equal(Player.States.inactive, player.state);
		// The Player layer bit is expected to be clear, hiding the player's own model in first
		// person.
		Assert.Equal(0, cam.cullingMask & (1 << (int)WardenLayers.Player));
		Assert.True(cam.fieldOfView > 65f);
		Assert.Equal(player.head.pos.y, cam.transform.position.y, 2);
		Rewired.HostInput.SetAxis("CamX", 1f);
		Engine.RunFor(0.3f);
		Rewired.HostInput.SetAxis("CamX", 0f);
		Engine.Run(1);
		Vector3 view = CamRig.GetRigFwd();
		Assert.True(Vector3.Angle(view, Vector3.forward) > 30f);

		Rewired.HostInput.Press("Look");
		Engine.Run(2);
		Assert.Equal(CamRig.States.idle, CamRig.instance.state);
		// -1 has every bit set, so all layers, Player included, are drawn again.
		Assert.Equal(-1, cam.cullingMask);
		// On leaving first person, the player is expected to turn to the view rotated by CamX.
		Assert.True(Vector3.Angle(view, player.transform.forward) < 1f);
		Engine.RunFor(0.6f);
		Assert.Equal(Player.States.standing, player.state);
	}

	[Fact]
	public void TorchFromTheFlagGoesToHandLightsAndGoesBack()
	{
		Player player = EnterLevel();
		// The flag alone is not enough; the level load that follows is what puts the torch on the
		// back locator.
		SetProgressFlag.SetFlag(eProgressFlags.Warden_HasTorch, true);
		LoadNextLevel();
		Torch torch = player.locators.torchBack.GetComponentInChildren<Torch>();
		Assert.NotNull(torch);
		Assert.Equal(Color.white, WardenBehaviour.uGUI.weapons.torchIcon.icon.color);
		GameObject glow = global::Make.Object(torch.transform, "Glow");
		SetObjectsActiveTrap flame = Make<SetObjectsActiveTrap>("Flame", torch.transform);
		flame.objectsOn = new[] { glow };
		torch.trapsOnLight = new Trap[] { flame };
		// 2.6 s waits out the level entry before any input.
		Engine.RunFor(2.6f);

		Rewired.HostInput.Press("Torch");
		Engine.Run(2);
		Assert.Equal(Player.States.inactive, player.state);
		Assert.True(player.GetComponent<Animator>().IsTriggerSet("TorchOut"));
		// TorchToHand and LightTorch are sent directly rather than waited for.
		player.SendMessage("TorchToHand");
		player.SendMessage("LightTorch");
		Assert.Same(player.locators.lHand, torch.transform.parent);
		Assert.True(player.torchLit);
		Assert.True(glow.activeSelf);
		Assert.True(WardenBehaviour.uGUI.weapons.torchIcon.anim.GetBool("Magnify"));
		Engine.RunFor(2f);
		Assert.Equal(Player.States.standing, player.state);
		Rewired.HostInput.Press("Torch");
		Engine.Run(2);
		Assert.True(player.GetComponent<Animator>().IsTriggerSet("TorchAway"));

		// Another level load with the torch lit is expected to put it out, turn off the glow the
		// flame trap switched on, and return the torch to the back.
		LoadNextLevel();
		Assert.False(player.torchLit);
		Assert.False(glow.activeSelf);
		Assert.Same(player.locators.torchBack, torch.transform.parent);
		Assert.False(WardenBehaviour.uGUI.weapons.torchIcon.anim.GetBool("Magnify"));
	}

	[Fact]
	public void HatSitsOnTheHeadSwapsHairSetsItsFlagAndFallsOffOnAHit()
	{
		Player player = EnterLevel();
		Hat hat = null;
		Engine.Build(() =>
		{
			// The 1.5 m trigger sphere with the GenericUse tag puts the player at the origin in
			// use range of the hat at z 0.5. The box collider and rigidbody become the hat's body
			// once it falls.
			GameObject go = global::Make.Object(null, "Hat", typeof(SphereCollider), typeof(BoxCollider), typeof(Rigidbody), typeof(GenericUseTrigger), typeof(Hat));
			go.tag = "Zones/GenericUse";
			go.transform.position = new Vector3(0f, 1f, 0.5f);
			go.GetComponent<SphereCollider>().isTrigger = true;
			go.GetComponent<SphereCollider>().radius = 1.5f;
			hat = go.GetComponent<Hat>();
			hat.flag = eProgressFlags.Riddle_Grove;
			hat.hairType = Hat.hatHairType.HatHair;
			go.GetComponent<GenericUseTrigger>().traps = new Trap[] { hat };
		});
		// Five frames let the use trigger register the player before Use is pressed.
		Engine.Run(5);

		Rewired.HostInput.Press("Use");
		Engine.Run(2);
		Assert.Same(player.locators.hat, hat.transform.parent);
		Assert.Equal(Vector3.zero, hat.transform.localPosition);
		Assert.Equal((int)WardenLayers.Player, hat.gameObject.layer);
		Assert.True(hat.GetComponent<Rigidbody>().isKinematic);
		Assert.False(hat.GetComponent<SphereCollider>().enabled);
		Assert.False(player.fullHairObj.activeSelf);
		Assert.True(player.hatHairObj.activeSelf);
		Assert.True(GetProgressFlag.CheckFlag(eProgressFlags.Riddle_Grove));

		// Hits of 2 damage repeat 1.1 s apart, at most 10 times, until the hat leaves the head;
		// more than one hit is expected to be needed.
		int hits = 0;
		while (hat.transform.parent != null && hits < 10)
		{
			player.Hurt(2, DamageTypes.none, Vector3.forward);
			hits++;
			Engine.RunFor(1.1f);
		}
		Assert.Null(hat.transform.parent);
		Assert.True(hits > 1);
		Assert.True(player.fullHairObj.activeSelf);
		Assert.False(player.hatHairObj.activeSelf);
		Assert.True(hat.GetComponent<SphereCollider>().enabled);
		Assert.False(hat.GetComponent<Rigidbody>().isKinematic);
	}

	[Fact]
	public void NextLevelPlacesThePlayerAtTheNamedSpawnPoint()
	{
		Player player = EnterLevel();
		// spawnPoint names a child of SpawnPoints. The hook adds Gate at (5, 0, 7), yawed 90° so
		// it faces +x.
		Player.spawnPoint = "Gate";

		LoadNextLevel(name =>
		{
			Transform gate = global::Make.Object(GameObject.Find("SpawnPoints").transform, "Gate").transform;
			gate.position = new Vector3(5f, 0f, 7f);
			gate.rotation = Quaternion.Euler(0f, 90f, 0f);
		});

		// The same player object is expected to survive the load and be the one found in the
		// scene.
		Assert.Same(player, Player.instance);
		Assert.Same(player, UnityEngine.Object.FindObjectOfType<Player>());
		Assert.True(Vector3.Distance(new Vector3(5f, 0f, 7f), player.transform.position) < 0.01f);
		Assert.True(Vector3.Angle(Vector3.right, player.transform.forward) < 1f);
		Assert.Equal(Player.States.inactive, player.state);
		Assert.True(player.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("WALKTOZERO"));
		Engine.RunFor(2.6f);
		Assert.Equal(Player.States.standing, player.state);

		// An unknown name is expected to place the player at the origin.
		Player.spawnPoint = "Nowhere";
		LoadNextLevel();
		Assert.True(player.transform.position.magnitude < 0.01f);
	}

	[Fact]
	public void PlayerFromACampfireRestsRegeneratingUntilCrouch()
	{
		Player player = EnterLevel();
		// Fifteen damage leaving 45 means the player started with 60.
		player.Hurt(15, DamageTypes.none, Vector3.forward);
		Assert.Equal(45f, Player.hp);
		Player.cameFromCampfire = true;

		LoadNextLevel();
		Assert.False(Player.cameFromCampfire);
		Assert.True(player.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Sit"));
		Engine.RunFor(0.4f);
		// 0.4 s of rest is expected to restore about 10 hp (to 53–57), and 4 s more to reach maxHp
		// with the player still inactive.
		Assert.InRange(Player.hp, 53f, 57f);
		Assert.True(WardenBehaviour.uGUI.faceButtons.b.lit);
		Engine.RunFor(4f);
		Assert.Equal(Player.maxHp, Player.hp);
		Assert.Equal(Player.States.inactive, player.state);

		Rewired.HostInput.Hold("Crouch");
		Engine.Run(2);
		Rewired.HostInput.Release("Crouch");
		Assert.True(player.GetComponent<Animator>().IsTriggerSet("StandUp"));
		Engine.RunFor(1.1f);
		Assert.Equal(Player.States.standing, player.state);
	}

	[Fact]
	public void FirePotHoversThePlayerUntilCrouchThenFallsUnhurt()
	{
		Player player = EnterLevel();
		FireFunnelPot pot = null;
		Engine.Build(() =>
		{
			// The ledge spans y 9 to 10, giving the player a floor at 10 that ends 6 m short of
			// the pot at z 8.
			GameObject ledge = global::Make.Object(null, "Ledge", typeof(BoxCollider));
			ledge.layer = (int)WardenLayers.LevelStatic;
			ledge.transform.position = new Vector3(0f, 9.5f, 0f);
			ledge.transform.localScale = new Vector3(4f, 1f, 4f);
			pot = global::Make.Object<FireFunnelPot>(null, "FirePot");
			pot.transform.position = new Vector3(0f, 10f, 8f);
		});
		player.Teleport(new Vector3(0f, 10f, 0f));
		Engine.RunFor(0.5f);

		pot.Activate();
		Engine.Run(2);
		float height = player.transform.position.y;
		// Two frames after activation the player is expected to be more than 1.5 m above the
		// ledge.
		Assert.True(height > 11.5f);
		Rewired.HostInput.SetAxis("MoveY", 1f);
		Engine.RunFor(1.5f);
		Rewired.HostInput.SetAxis("MoveY", 0f);
		Assert.Equal(Player.States.inactive, player.state);
		// While hovering, forward input is expected to move the player past z 4 with its height
		// unchanged to 0.01.
		Assert.Equal(height, player.transform.position.y, 2);
		Assert.True(player.transform.position.z > 4f);
		Rewired.HostInput.Hold("Crouch");
		Engine.Run(2);
		Rewired.HostInput.Release("Crouch");
		// Crouch drops the player into a jumping state; after a 10 m fall to y 0 it is expected to
		// stand with full hp and no external control.
		Assert.Equal(Player.States.jumping, player.state);
		Engine.RunFor(2f);

		Assert.Equal(Player.States.standing, player.state);
		Assert.Equal(0f, player.transform.position.y, 1);
		Assert.Equal(Player.maxHp, Player.hp);
		Assert.False(Player.isExternallyControlled);
	}

	[Fact]
	public void HeadTurnsToTheHighestPriorityPointOfInterestInReach()
	{
		Player player = EnterLevel();
		PointOfInterest low = null, high = null, far = null;
		Engine.Build(() =>
		{
			// Low has the default priority and High has 5, each 3 m to a side ahead at head
			// height. Far has 50 but is 30 m away and is expected to be out of reach.
			low = global::Make.Object<PointOfInterest>(null, "Low");
			low.transform.position = new Vector3(-3f, 1.6f, 3f);
			high = global::Make.Object<PointOfInterest>(null, "High");
			high.transform.position = new Vector3(3f, 1.6f, 3f);
			high.priority = 5;
			far = global::Make.Object<PointOfInterest>(null, "Far");
			far.transform.position = new Vector3(0f, 1.6f, 30f);
			far.priority = 50;
		});

		Engine.RunFor(3f);
		Assert.True(Vector3.Distance(high.transform.position, player.GetComponent<Animator>().lookAtPosition) < 0.2f, player.GetComponent<Animator>().lookAtPosition.ToString());
		// The look-at weight is expected to settle at 0.5.
		Assert.Equal(0.5f, player.GetComponent<Animator>().lookAtWeight, 2);
		// Disabling High is expected to leave Low as the look target.
		high.gameObject.SetActive(false);
		Engine.RunFor(3f);
		Assert.True(Vector3.Distance(low.transform.position, player.GetComponent<Animator>().lookAtPosition) < 0.2f, player.GetComponent<Animator>().lookAtPosition.ToString());
	}

	[Fact]
	public void CombatMusicSwellsWhileAnEnemyNearbyHuntsThePlayer()
	{
		Player player = EnterLevel();
		JukeboxCombatMusicHandler music = JukeboxCombatMusicHandler.instance;
		Engine.Build(() =>
		{
			// The soldier stands 4 m ahead, turned (yaw 180) to face the player, with its head 1.6
			// m up and a SoapboxManager child.
			GameObject soldier = global::Make.Object(null, "MeretianSoldier", typeof(Animator), typeof(NavMeshAgent), typeof(MeretianSoldierScript));
			soldier.transform.position = new Vector3(0f, 0f, 4f);
			soldier.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
			global::Make.Object(soldier.transform, "Head", typeof(WHeadHeight)).transform.localPosition = Vector3.up * 1.6f;
			global::Make.Object(soldier.transform, "Soapbox", typeof(SoapboxManager));
		});
		Assert.Equal(0f, music.threatLevel);

		Engine.RunFor(1f);
		// Within 1 s, threat is expected at 10 with the music at full volume; 40 m away it drops
		// to 0 within 0.5 s.
		Assert.Equal(10f, music.threatLevel);
		Assert.Equal(1f, music.GetComponent<AudioSource>().volume, 2);
		player.Teleport(new Vector3(0f, 0f, -40f));
		Engine.RunFor(0.5f);
		Assert.Equal(0f, music.threatLevel);
	}
}
