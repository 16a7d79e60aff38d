/*
 * Drives a loaded level through simulated input and time steps, then checks the camera rig,
 * player, HUD and lighting statics against what each behaviour should produce. Each test enters
 * the level through EnterLevel and feeds axes, presses and holds through Rewired.HostInput. It
 * advances the game with Engine.Run for a count of steps or Engine.RunFor for a span of time, and
 * reads results from CamRig, Player, AmbientLightController and the cameras. Extra scene objects
 * are created inside Engine.Build callbacks. The constructor resets shared static state before
 * each test.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using SolriVia;
using Xunit;

/// <summary>
/// The camera rig, player and HUD a level scene holds: the orbit and leash camera, pause and
/// resume, the targeting, zone, first-person and death cameras, scripted cutscene and conversation cameras, ambient
/// light zones and synced camera settings, and the hurt grey flash.
/// </summary>
public class CameraTests : GameTest
{
	/// <summary>
	/// xUnit builds a fresh instance for every test, but these fields are static and carry over.
	/// Clearing them stops a pause, an open console, or targets and enemies registered by an
	/// earlier test from leaking into the next one.
	/// </summary>
	public CameraTests()
	{
		CamRig.gamePaused = false;
		UConsole.activated = false;
		GenericTargetable.genericTargets.Clear();
		EnemyScript.enemies.Clear();
		MeretianSoldierScript.meretians.Clear();
	}

	/// <summary>Loads a level and waits out the player's entry.</summary>
	static CamRig EnterLevel()
	{
		// The 2.6 second run lets the player's entry finish before any test feeds input, and the
		// rig singleton is read only after that.
		LoadScene("01-0-IntroSequence");
		Engine.RunFor(2.6f);
		return CamRig.instance;
	}

	/// <summary>
	/// CamPoint sits under CamOffset on the rig. The pitch assertions read its local height, and
	/// the death test checks where its forward points.
	/// </summary>
	static Transform CamPoint
	{
		get { return CamRig.instance.transform.FindChild("CamOffset/CamPoint"); }
	}

	/// <summary>
	/// Unity's eulerAngles gives the rig's yaw in degrees from 0 up to 360, so turns are compared
	/// as plain differences of these values.
	/// </summary>
	static float Yaw()
	{
		return CamRig.GetRigOrientation().eulerAngles.y;
	}

	[Fact]
	public void CamInputOrbitsWithinThePitchLimitsThenTheIdleRigLeashesBehindThePlayer()
	{
		CamRig rig = EnterLevel();

		// Full right on CamX for half a second must turn the rig into the 80 to 90 degree range
		// and put it in control state.
		Rewired.HostInput.SetAxis("CamX", 1f);
		Engine.RunFor(0.5f);
		Assert.Equal(CamRig.States.control, rig.state);
		float turned = Yaw();
		Assert.InRange(turned, 80f, 90f);
		Rewired.HostInput.SetAxis("CamX", 0f);
		Rewired.HostInput.SetAxis("CamY", 1f);
		Engine.RunFor(1f);
		// A full second of CamY up must clamp at the upper pitch limit, leaving CamPoint 5.5 above
		// the 2.1 base height to two decimals. Two seconds down clamp at 1.5 below it.
		Assert.Equal(2.1f + 5.5f, CamPoint.localPosition.y, 2);
		Rewired.HostInput.SetAxis("CamY", -1f);
		Engine.RunFor(2f);
		Assert.Equal(2.1f - 1.5f, CamPoint.localPosition.y, 2);
		Rewired.HostInput.SetAxis("CamY", 0f);
		// With no camera input, a single step drops the rig back to idle.
		Engine.Run(1);
		Assert.Equal(CamRig.States.idle, rig.state);

		// Moving while idle must not turn the rig: the yaw stays exactly where the camera input
		// left it. After a further 2.5 seconds the rig is in leash, and a second of movement then
		// swings it more than 30 degrees.
		Rewired.HostInput.SetAxis("MoveX", 1f);
		Engine.RunFor(1f);
		Rewired.HostInput.SetAxis("MoveX", 0f);
		Assert.Equal(CamRig.States.idle, rig.state);
		Assert.Equal(turned, Yaw());
		Engine.RunFor(2.5f);
		Assert.Equal(CamRig.States.leash, rig.state);
		Rewired.HostInput.SetAxis("MoveX", 1f);
		Engine.RunFor(1f);
		Assert.True(Yaw() > turned + 30f, Yaw().ToString());
		// Any camera input takes control back from the leash within one step.
		Rewired.HostInput.SetAxis("CamX", 1f);
		Engine.Run(1);
		Assert.Equal(CamRig.States.control, rig.state);
	}

	[Fact]
	public void CameraPullsInFrontOfLevelGeometryBehindThePlayer()
	{
		EnterLevel();
		Transform cam = Camera.main.transform;
		GameObject wall = null;

		Engine.Build(() =>
		{
			// The wall is on the LevelStatic layer, 10 wide and 6 tall, spanning z = -3.5 to -2.5
			// behind the player. The camera must pull in to about z = -1.5, in front of it.
			wall = global::Make.Object(null, "Wall", typeof(BoxCollider));
			wall.layer = (int)WardenLayers.LevelStatic;
			wall.transform.position = new Vector3(0f, 2f, -3f);
			wall.transform.localScale = new Vector3(10f, 6f, 1f);
		});
		Engine.RunFor(0.5f);
		Assert.Equal(-1.5f, cam.position.z, 1);

		// Once the wall is gone, the camera returns to a zero local offset, so the pull-in is not
		// left behind.
		Object.Destroy(wall);
		Engine.RunFor(0.5f);
		Assert.Equal(Vector3.zero, cam.localPosition);
	}

	[Fact]
	public void MouseTurnsFasterThanAPadAndBackslashTogglesTheCursorLock()
	{
		EnterLevel();
		Assert.True(CamRig.mouse);
		// A CamX of 3 for a quarter second with the mouse active turns more than 120 degrees. The
		// same input from a joystick adds only 40 to 45 degrees.
		Rewired.HostInput.SetAxis("CamX", 3f);
		Engine.RunFor(0.25f);
		Rewired.HostInput.SetAxis("CamX", 0f);
		float mouseTurn = Yaw();
		Assert.True(mouseTurn > 120f);

		Rewired.HostInput.SetLastActiveController("Joystick");
		Engine.RunFor(2f);
		Assert.False(CamRig.mouse);
		Rewired.HostInput.SetAxis("CamX", 3f);
		Engine.RunFor(0.25f);
		Assert.InRange(Yaw() - mouseTurn, 40f, 45f);

		// Each Backslash press flips lockState between Locked and None, and flips cursor
		// visibility with it.
		Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
		Engine.PressKey(KeyCode.Backslash);
		Engine.Run(1);
		Assert.Equal(CursorLockMode.None, Cursor.lockState);
		Assert.True(Cursor.visible);
		Engine.PressKey(KeyCode.Backslash);
		Engine.Run(1);
		Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
		Assert.False(Cursor.visible);
	}

	[Fact]
	public void PauseStopsTimeMutesAndOpensTheMenuUntilPressedAgain()
	{
		EnterLevel();
		GameObject menu = UGUIManager.instance.transform.FindChild("PauseMenu").gameObject;

		// Paused time scale is float.Epsilon, not zero. Pausing also switches the mixer to the
		// Paused snapshot, opens the menu and frees the cursor.
		Rewired.HostInput.Press("Pause");
		Engine.Run(2);
		Assert.True(CamRig.gamePaused);
		Assert.Equal(float.Epsilon, Time.timeScale);
		Assert.Equal("Paused", Assets.mixer.currentSnapshot.name);
		Assert.True(menu.activeSelf);
		Assert.True(Cursor.visible);
		Assert.Equal(CursorLockMode.None, Cursor.lockState);

		// A second Pause press restores each of these.
		Rewired.HostInput.Press("Pause");
		Engine.Run(2);
		Assert.False(CamRig.gamePaused);
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal("Unpaused", Assets.mixer.currentSnapshot.name);
		Assert.False(menu.activeSelf);
		Assert.False(Cursor.visible);
		Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
	}

	[Fact]
	public void DisconnectPausesWhileTheConsoleAndCutscenesKeepThePauseShut()
	{
		EnterLevel();

		// Pause is ignored while the console is open and after CamRig.DisableCam. EnableCam then
		// turns the rig back on for the disconnect check.
		UConsole.activated = true;
		Rewired.HostInput.Press("Pause");
		Engine.Run(2);
		Assert.False(CamRig.gamePaused);
		UConsole.activated = false;
		CamRig.DisableCam();
		Rewired.HostInput.Press("Pause");
		Engine.Run(2);
		Assert.False(CamRig.gamePaused);
		CamRig.EnableCam();

		// Disconnecting the joystick pauses the game by itself. Opening the console afterwards
		// lifts that pause and brings the time scale back to 1.
		Rewired.HostInput.Disconnect("Joystick");
		Engine.Run(2);
		Assert.True(CamRig.gamePaused);
		Assert.Equal(float.Epsilon, Time.timeScale);
		UConsole.activated = true;
		Engine.Run(2);
		Assert.False(CamRig.gamePaused);
		Assert.Equal(1f, Time.timeScale);
		UConsole.activated = false;
	}

	[Fact]
	public void TargetingSwingsTheRigToTheTargetAndNarrowsTheLetterbox()
	{
		CamRig rig = EnterLevel();
		Transform letterbox = WardenBehaviour.uGUI.letterbox.trans2D;
		GenericTargetable post = null;
		Engine.Build(() =>
		{
			// The post stands at (6, 0, 6), diagonal from the origin, so locking on must swing the
			// rig's yaw to 45 degrees, since atan2(6, 6) is 45. The WHeadHeight child 1.6 up marks
			// its head.
			post = global::Make.Object<GenericTargetable>(null, "Post");
			post.transform.position = new Vector3(6f, 0f, 6f);
			global::Make.Object(post.transform, "Head", typeof(WHeadHeight)).transform.localPosition = Vector3.up * 1.6f;
		});
		Engine.Run(2);
		// Untargeted, the letterbox scale is 2; while targeting it narrows to 1.
		Assert.Equal(Vector3.one * 2f, letterbox.localScale);

		Rewired.HostInput.Hold("Target");
		Engine.RunFor(1f);
		Assert.Same(post, Player.instance.target);
		Assert.Equal(CamRig.States.target, rig.state);
		Assert.Equal(45f, Yaw(), 0);
		Assert.Equal(Vector3.one, letterbox.localScale);
		// FreezeCam takes precedence over targeting within two steps. UnfreezeCam hands back
		// before Target is released.
		CamRig.FreezeCam();
		Engine.Run(2);
		Assert.Equal(CamRig.States.frozen, rig.state);
		CamRig.UnfreezeCam();

		// Releasing Target returns the rig to idle within half a second and restores the letterbox
		// scale of 2.
		Rewired.HostInput.Release("Target");
		Engine.RunFor(0.5f);
		Assert.Equal(CamRig.States.idle, rig.state);
		Assert.Equal(Vector3.one * 2f, letterbox.localScale);
	}

	[Fact]
	public void ZoneCameraSlidesAlongItsLineThenBlendsBack()
	{
		CamRig rig = EnterLevel();
		Camera cam = Camera.main;
		ZoneCameraTrap zone = null;
		Engine.Build(() =>
		{
			// The zone's point is (0, 4, -8). A yaw of 90 degrees faces it along +x, and its field
			// of view is 30.
			zone = global::Make.Object<ZoneCameraTrap>(null, "PuzzleZone");
			zone.transform.position = new Vector3(0f, 4f, -8f);
			zone.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
			zone.fov = 30;
		});

		// After activation, the camera must reach the zone point and its field of view within 1.2
		// seconds.
		zone.Activate();
		Engine.RunFor(1.2f);
		Assert.Equal(CamRig.States.zone, rig.state);
		Assert.Equal(30f, cam.fieldOfView, 1);
		Assert.True(Vector3.Distance(new Vector3(0f, 4f, -8f), cam.transform.position) < 0.1f);
		// A second of moving right puts the player past x = 4. The camera must track the player's
		// x while staying on z = -8, sliding along the zone's facing line.
		Rewired.HostInput.SetAxis("MoveX", 1f);
		Engine.RunFor(1f);
		Rewired.HostInput.SetAxis("MoveX", 0f);
		Engine.Run(1);
		Assert.True(Player.instance.transform.position.x > 4f);
		Assert.Equal(Player.instance.transform.position.x, cam.transform.position.x, 1);
		Assert.Equal(-8f, cam.transform.position.z, 1);

		// Deactivating blends back to idle with a zero local offset and a field of view of 50.
		zone.Deactivate();
		Engine.RunFor(1.5f);
		Assert.Equal(CamRig.States.idle, rig.state);
		Assert.Equal(Vector3.zero, cam.transform.localPosition);
		Assert.Equal(50f, cam.fieldOfView, 1);
	}

	[Fact]
	public void FirstPersonZoneHidesThePlayerWhileInsideAndLetsGoAfterLeaving()
	{
		CamRig rig = EnterLevel();
		Camera cam = Camera.main;
		Engine.Build(() =>
		{
			// The trigger is centred at z = 6 with a depth of 4, so it spans z = 4 to 8 ahead of
			// the player.
			GameObject go = global::Make.Object(null, "Tunnel", typeof(BoxCollider), typeof(FirstPersonZone));
			go.GetComponent<BoxCollider>().isTrigger = true;
			go.transform.position = new Vector3(0f, 1f, 6f);
			go.transform.localScale = new Vector3(4f, 2f, 4f);
		});

		// After 0.6 seconds forward and a second to settle, the player must be inside and
		// standing. The camera is then in first person, with the Player layer masked out of its
		// cullingMask.
		Rewired.HostInput.SetAxis("MoveY", 1f);
		Engine.RunFor(0.6f);
		Rewired.HostInput.SetAxis("MoveY", 0f);
		Engine.RunFor(1f);
		Assert.Equal(CamRig.States.firstperson, rig.state);
		Assert.Equal(Player.States.standing, Player.instance.state);
		Assert.Equal(0, cam.cullingMask & (1 << (int)WardenLayers.Player));

		// Another second forward carries the player past z = 9, beyond the far side at z = 8. The
		// rig then returns to idle, and the mask goes back to -1, which has every layer bit set.
		Rewired.HostInput.SetAxis("MoveY", 1f);
		Engine.RunFor(1f);
		Rewired.HostInput.SetAxis("MoveY", 0f);
		Engine.RunFor(0.7f);
		Assert.True(Player.instance.transform.position.z > 9f);
		Assert.Equal(CamRig.States.idle, rig.state);
		Assert.Equal(-1, cam.cullingMask);
	}

	[Fact]
	public void DeathFreezesTheRigLookingAtThePlayerAsTheCurtainCloses()
	{
		CamRig rig = EnterLevel();
		Curtain curtain = UGUIManager.instance.transform.FindChild("Curtain").GetComponent<Curtain>();
		Vector3 rigPos = rig.transform.position;

		// The 60 point hit is the death case, and the rig freezes within one step.
		Player.instance.Hurt(60, DamageTypes.none, Vector3.forward);
		Engine.Run(1);
		Assert.Equal(CamRig.States.frozen, rig.state);
		// The teleport comes after the freeze. The rig must stay put while CamPoint turns to
		// within 1 degree of the player's new spot, and the curtain must reach full alpha within 3
		// seconds.
		Player.instance.Teleport(new Vector3(6f, 0f, 3f));
		Engine.RunFor(3f);

		Assert.Equal(rigPos, rig.transform.position);
		Assert.True(Vector3.Angle(new Vector3(6f, 0f, 3f) - CamPoint.position, CamPoint.forward) < 1f);
		Assert.Equal(1f, curtain.colour.a);
	}

	/// <summary>A cutscene camera on a two-node path, looking along another, over the duration.</summary>
	static CutsceneCameraTween Cutscene(string name, float duration, params Trap[] trapsOnEnd)
	{
		// Both tweens and the camera share one duration. The camera moves along x from (0, 5, -10)
		// to (10, 5, -10) while its look point goes from the origin to (10, 0, 0). Fades last half
		// a second each, and trapsOnEnd run when the cutscene ends.
		SollaTo move = global::Make.Object<SollaTo>(null, name + "Path");
		move.time = duration;
		global::Make.Object(move.transform, "From").transform.position = new Vector3(0f, 5f, -10f);
		global::Make.Object(move.transform, "To").transform.position = new Vector3(10f, 5f, -10f);
		SollaTo look = global::Make.Object<SollaTo>(null, name + "Look");
		look.time = duration;
		global::Make.Object(look.transform, "From").transform.position = Vector3.zero;
		global::Make.Object(look.transform, "To").transform.position = new Vector3(10f, 0f, 0f);
		CutsceneCameraTween cut = global::Make.Object(null, name, typeof(Camera), typeof(CutsceneCameraTween)).GetComponent<CutsceneCameraTween>();
		cut.moveTween = move;
		cut.lookTween = look;
		cut.duration = duration;
		cut.fadeInTime = 0.5f;
		cut.fadeOutTime = 0.5f;
		cut.trapsOnEnd = trapsOnEnd;
		return cut;
	}

	[Fact]
	public void CutsceneFlysItsPathWithItsLightThenHandsBackToThePlayer()
	{
		EnterLevel();
		GameObject gameGUI = UGUIManager.instance.transform.FindChild("GameGUI").gameObject;
		Color light = AmbientLightController.lightColour;
		CutsceneCameraTween cut = null;
		SetProgressFlag after = null;
		Engine.Build(() =>
		{
			after = global::Make.Object<SetProgressFlag>(null, "AfterCutscene");
			after.flagToSet = eProgressFlags.Riddle_Climb;
			after.newFlagState = true;
			cut = Cutscene("Flyover", 2f, after);
			cut.changeLight = true;
			cut.ambLight = Color.red;
		});
		Camera cam = cut.GetComponent<Camera>();
		// Before activation, the cutscene camera is off but already placed at the start of its
		// path.
		Assert.False(cam.enabled);
		Assert.Equal(new Vector3(0f, 5f, -10f), cut.transform.position);

		cut.Activate();
		Engine.RunFor(1f);
		// One second in, the cutscene camera is the active one and Camera.main is null. Pause,
		// player control, targeting and the game GUI are all off, and the red light applies. An x
		// between 1 and 9 shows the camera is partway along its path.
		Assert.True(cam.enabled);
		Assert.Same(cam, CamRig.activeCam);
		Assert.False(CamRig.canPause);
		Assert.Null(Camera.main);
		Assert.Equal(Player.States.inactive, Player.instance.state);
		Assert.False(Player.instance.targetable);
		Assert.False(gameGUI.activeSelf);
		Assert.Equal(Color.red, AmbientLightController.lightColour);
		Assert.InRange(cut.transform.position.x, 1f, 9f);
		// With both tweens at the same progress, the look direction is (0, -5, 10), about 26.6
		// degrees off +z, which is inside the 45 degree check.
		Assert.True(Vector3.Angle(cut.transform.forward, Vector3.forward) < 45f);
		// Altogether 2.7 seconds pass, covering the 2 second path plus its half second fade out.
		// By then the end trap has set the flag, the light is back, and control has returned to
		// the player.
		Engine.RunFor(1.7f);

		Assert.Equal(new Vector3(10f, 5f, -10f), cut.transform.position);
		Assert.False(cam.enabled);
		Assert.True(GetProgressFlag.CheckFlag(eProgressFlags.Riddle_Climb));
		Assert.Equal(light, AmbientLightController.lightColour);
		Assert.Same(Camera.main, CamRig.activeCam);
		Assert.True(CamRig.canPause);
		Assert.True(gameGUI.activeSelf);
		Assert.True(Player.instance.targetable);
		Assert.Equal(Player.States.standing, Player.instance.state);
	}

	[Fact]
	public void JumpSkipsACutsceneOnlyAfterItsFirstTenthAndAChainedOneKeepsGameplayOff()
	{
		EnterLevel();
		CutsceneCameraTween first = null, second = null;
		Engine.Build(() =>
		{
			second = Cutscene("Second", 10f);
			first = Cutscene("First", 10f, second);
		});

		first.Activate();
		// A Jump at 0.5 seconds falls inside the first tenth of a 10 second cutscene, which is 1
		// second, so it is ignored. The Jump at 1.5 seconds skips the cutscene.
		Engine.RunFor(0.5f);
		Rewired.HostInput.Press("Jump");
		Engine.RunFor(1f);
		Assert.True(first.GetComponent<Camera>().enabled);
		Rewired.HostInput.Press("Jump");
		Engine.RunFor(0.7f);

		// Skipping runs trapsOnEnd, so the chained cutscene takes over activeCam. Pause and player
		// control stay off.
		Assert.False(first.GetComponent<Camera>().enabled);
		Assert.True(second.GetComponent<Camera>().enabled);
		Assert.Same(second.GetComponent<Camera>(), CamRig.activeCam);
		Assert.False(CamRig.canPause);
		Engine.RunFor(1f);
		Assert.Equal(Player.States.inactive, Player.instance.state);
	}

	[Fact]
	public void ConversationAndSyncedCamerasTakeTheNumberedAngleAndThePlayersSettings()
	{
		EnterLevel();
		ConvoCinema cinema = null;
		Camera one = null, two = null;
		GenericCamSettingsSync synced = null;
		Engine.Build(() =>
		{
			// Cam1 and Cam2 are the numbered children of the ConvoCinema. WardenCam carries the
			// bloom and depth of field that GenericCamSettingsSync switches.
			cinema = global::Make.Object<ConvoCinema>(null, "ConvoCams");
			one = global::Make.Object<Camera>(cinema.transform, "Cam1");
			two = global::Make.Object(cinema.transform, "Cam2", typeof(Camera), typeof(DepthOfField)).GetComponent<Camera>();
			synced = global::Make.Object(null, "WardenCam", typeof(Camera), typeof(SENaturalBloomAndDirtyLens), typeof(DepthOfField), typeof(GenericCamSettingsSync)).GetComponent<GenericCamSettingsSync>();
			// Bloom is cleared in PlayerPrefs during the build. By the next step the synced
			// camera's bloom is off, while its depth of field stays on.
			PlayerPrefs.SetInt("BloomEnabled", 0);
		});
		Engine.Run(1);
		Assert.False(one.gameObject.activeSelf);
		Assert.False(two.gameObject.activeSelf);
		Assert.False(synced.GetComponent<SENaturalBloomAndDirtyLens>().enabled);
		Assert.True(synced.GetComponent<DepthOfField>().enabled);

		// DofEnabled is cleared before SetCam(2). Cam2 then comes up with its depth of field off,
		// so the setting is applied when a camera is taken.
		PlayerPrefs.SetInt("DofEnabled", 0);
		Assert.True(cinema.SetCam(2));
		Assert.True(two.gameObject.activeSelf);
		Assert.Same(two, CamRig.activeCam);
		Assert.False(two.GetComponent<DepthOfField>().enabled);
		Assert.True(cinema.SetCam(1));
		Assert.True(one.gameObject.activeSelf);
		Assert.False(two.gameObject.activeSelf);
		Assert.Same(one, CamRig.activeCam);
		// SetCam returns false for a number with no matching camera and leaves the current camera
		// active. Deactivate then turns that camera off.
		Assert.False(cinema.SetCam(3));
		Assert.True(one.gameObject.activeSelf);
		cinema.Deactivate();
		Assert.False(one.gameObject.activeSelf);
	}

	[Fact]
	public void AmbientLightZoneLightsWithItsInfluencersOnceThePlayerEnters()
	{
		EnterLevel();
		AmbientLightZone zone = null;
		LightObject[] braziers = new LightObject[3];
		Engine.Build(() =>
		{
			for (int i = 0; i < braziers.Length; i++)
			{
				braziers[i] = global::Make.Object<LightObject>(null, "Brazier" + i);
				// The braziers stand at x = 20, 23 and 26, far outside the zone. dontCull is set
				// on them before their light is checked.
				braziers[i].transform.position = new Vector3(20f + i * 3f, 0f, 0f);
				braziers[i].dontCull = true;
			}
			zone = global::Make.Object(null, "Hall", typeof(BoxCollider), typeof(AmbientLightZone)).GetComponent<AmbientLightZone>();
			zone.GetComponent<BoxCollider>().isTrigger = true;
			zone.transform.position = new Vector3(0f, 1f, 8f);
			zone.transform.localScale = new Vector3(6f, 2f, 4f);
			zone.minLight = Color.black;
			zone.maxLight = Color.white;
			zone.fog = Color.red;
			zone.influencers = braziers;
			// The light is scaled from minLight toward maxLight by the number of lit influencers
			// over 2. One lit gives 0.5 grey, and two or three give white.
			zone.influencersForMaxLight = 2;
			zone.setColour = zone.setFog = true;
		});
		Engine.Run(1);
		// The controller is set to green first, so the assertions prove the zone overwrote both
		// colours once the player walks in.
		AmbientLightController.SetStates(Color.green, Color.green);

		Rewired.HostInput.SetAxis("MoveY", 1f);
		Engine.RunFor(1f);
		Rewired.HostInput.SetAxis("MoveY", 0f);
		Assert.Equal(Color.black, AmbientLightController.lightColour);
		Assert.Equal(Color.red, AmbientLightController.fogColour);
		braziers[0].Activate();
		Assert.Equal(new Color(0.5f, 0.5f, 0.5f, 1f), AmbientLightController.lightColour);
		braziers[1].Activate();
		braziers[2].Activate();
		Assert.Equal(Color.white, AmbientLightController.lightColour);
		// After 10.1 seconds, RenderSettings must hold the zone's white light and red fog.
		Engine.RunFor(10.1f);
		Assert.Equal(Color.white, RenderSettings.ambientLight);
		Assert.Equal(Color.red, RenderSettings.fogColor);
		// With setFog off, a brazier change updates only the light, so the fog set by hand stays
		// white.
		zone.setFog = false;
		AmbientLightController.SetFog(Color.white);
		braziers[2].Deactivate();
		Assert.Equal(Color.white, AmbientLightController.fogColour);
	}

	[Fact]
	public void HurtFlashesTheCameraGreyPeeksTheBloodPanelAndEndsFirstPerson()
	{
		CamRig rig = EnterLevel();
		Camera cam = Camera.main;
		// The curve's points, read as time and value pairs (0, 0), (0.5, 1) and (1.1, 0), give an
		// intensity above 0.9 at 0.55 seconds and 0 by 1.15 seconds.
		cam.GetComponent<PlayerHurtGreyFlash>().greyscaleCurve = global::Make.Curve(0f, 0f, 0.5f, 1f, 1.1f, 0f);
		Grayscale grey = cam.GetComponent<Grayscale>();
		// Look puts the rig in first person so the hurt can be seen to end it.
		Rewired.HostInput.Press("Look");
		Engine.RunFor(0.5f);
		Assert.Equal(CamRig.States.firstperson, rig.state);

		// Unlike the 60 point hit in the death test, a 5 point hit leaves the rig idle rather than
		// frozen, and the full culling mask comes back.
		Player.instance.Hurt(5, DamageTypes.none, Vector3.forward);
		Engine.RunFor(0.55f);
		Assert.True(grey.intensity > 0.9f);
		Assert.True(WardenBehaviour.uGUI.bloodPanel.anim.IsTriggerSet("Peek"));
		Assert.Equal(CamRig.States.idle, rig.state);
		Assert.Equal(-1, cam.cullingMask);
		Engine.RunFor(0.6f);
		Assert.Equal(0f, grey.intensity);
	}
}
