/*
 * Drives the single persistent player character. Each frame it reads stick and button input and
 * runs a state machine (standing, jumping, crouching, dodging, attacking, balancing, climbing,
 * flyback, inactive) whose update methods write a velocity; UpdateGravity and UpdateMovement turn
 * that velocity into CharacterController moves. Health, checkpoint, spawn and flag data live in
 * statics, so they survive when one warden prefab replaces another or a scene reloads. Awake
 * decides whether a new object becomes the instance, replaces it during a shapeshift, or hands its
 * spawn position to the existing one and destroys itself. Many transitions are split between a
 * method that starts an animation and an animation-event callback or timed Invoke that finishes
 * it, with InactiveInit parking the player until StandInit runs again. Coroutines handle blinking,
 * idles, combat music, play time, dodges, flybacks, warden powers and respawns.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SolriVia;
using JetBrains.Annotations;

/// <summary>
/// An autonomous entity that is controlled by the user.
/// </summary>
[RequireComponent(typeof(CharacterController), typeof(Animator), typeof(Screenshotr))]
public class Player : WEntity, IAnimPausable, IHurtable
{
	#region Fields
	#region Constants
	/// <summary>
	/// Seconds after the last hit before health starts regenerating in UpdateHealth; Hurt resets
	/// regenTimer to this value.
	/// </summary>
	private const float	regenDelay			=  7f;
	/// <summary>
	/// Regeneration rate toward hpRegenCutoff: from 45 hp with a cutoff of 60, refilling takes 3 s
	/// once the delay has passed. The campfire tick uses five times this rate.
	/// </summary>
	private const float	regenHpPerSecond	=  5f;
	/// <summary>
	/// Number of warden forms that TrySwitchWarden wraps its index around.
	/// </summary>
	private const int	numWardenForms		=  3;
	/// <summary>
	/// Upper bound on hpPips enforced by IncreaseMaxHealth; at 20 hp per pip this caps maxHp at
	/// 360.
	/// </summary>
	private const int	maxHpPips			=  18;

	/// <summary>
	/// Seconds a warden power must wait after being used on an ordinary target; stunTimer counts
	/// down from this and stunRatio divides by it.
	/// </summary>
	private const float	stunCooldown		=  10f;

	/// <summary>
	/// Vertical acceleration added each frame by UpdateGravity while vel.y is above
	/// terminalVelocity.
	/// </summary>
	private const float	gravity				= -22f;
	private const float	terminalVelocity	= -50f;
	/// <summary>
	/// Initial upward speed of a jump; JumpUpdate adds more while the button is held, until the
	/// rise reaches 2 m.
	/// </summary>
	private const float	jumpStrength			=  8f;
	private const float	jumpBoostDelay		=  1.1f;

	/// <summary>
	/// Capsule heights: full while standing, half while crouching or sliding, paired with centres
	/// cylCenterFull and cylCenterHalf at half the height.
	/// </summary>
	private const float	cylHeightFull		=  2.0f;
	private const float	cylHeightHalf		=  1.0f;

	/// <summary>
	/// Range in metres for target candidates and threat counting; a lock breaks once the target is
	/// more than 10 percent beyond it, at 19.8 m.
	/// </summary>
	private const float	maxTargetDist		=  18f;

	/// <summary>
	/// Grace time that isGrounded stays true after the last downward contact, so a jump can still
	/// start just after walking off an edge.
	/// </summary>
	private const float	groundedDelay		=  0.3f;
	/// <summary>
	/// Delay after leaving a climb before a grab is allowed again, so dropping or jumping off does
	/// not instantly regrab the same zone.
	/// </summary>
	private const float	climbDelay			=  0.6f;

	/// <summary>
	/// Horizontal speeds in units per second; the state updates multiply the clamped stick input by
	/// them.
	/// </summary>
	private const float	walkSpeed			=  3.5f;
	private const float	runSpeed			=  8f;
	private const float	sprintSpeed			= 13f;
	private const float	balanceSpeed		=  3f;
	private const float	crawlSpeed			=  3f;
	private const float	rollSpeed			= 19f;
	private const float	wadeSpeed			=  6f;
	private const float	climbSpeed			=  2f;
	#endregion

	#region Enums
	/// <summary>
	/// Picks which per-frame update Update runs. Dodging, flyback and inactive have no case there;
	/// coroutines, animation events or Invoke drive them instead.
	/// </summary>
	public enum States
	{
		standing = 0,
		jumping,
		crouching,
		dodging,
		attacking,
		balancing,
		climbing,
		flyback,
		inactive
	};

	/// <summary>
	/// Kind of zone CheckGrab found. It decides how ClimbInit snaps the player and which axes
	/// ClimbUpdate allows: ledges move sideways only, ladders vertically only, climb zones both.
	/// </summary>
	private enum ClimbType
	{
		ledge	= 10,
		climb	= 20,
		ladder	= 30
	};
	#endregion
	#region Subclasses
	/// <summary>
	/// Transforms on the character rig that weapons, torch, holdables and effects are parented to.
	/// </summary>
	[System.Serializable]
	public class Locators
	{
		public Transform
		lHand,
		rHand,
		swordHip,
		axeHip,
		torchBack,
		hammerBack,
		axeBack,
		hat;

		/// <summary>
		/// True only when every locator is assigned; when it fails, NewWardenInit logs an error and
		/// pauses the editor.
		/// </summary>
		public bool VerifyLocators()
		{
			return rHand && lHand && swordHip && axeHip && torchBack && hammerBack && axeBack && hat;
		}
	}
	#endregion
	#region Private
	/// <summary>
	/// Set as a side effect of CheckGrab, together with climbObject, and read by the climb methods.
	/// </summary>
	private Player.ClimbType climbType;
	#endregion

	public WardenForms wardenForm;

	#region Static
	/// <summary>
	/// A list of known points of interest, on which the player will focus its gaze.
	/// </summary>
	public static List<PointOfInterest> lookTargets = new List<PointOfInterest>();

	/// <summary>
	/// If this player was transitioned into from either the campfire or another scene, the name
	/// of that location's spawn point will be stored here so that the player can be initialized there if needed.
	/// </summary>
	public static string spawnPoint = string.Empty;

	/// <summary>
	/// Player plays a specific voice clip when they instantiate.
	/// </summary>
	public static string playOnEntry = "WALKTOZERO";

	/// <summary>
	/// Health pips survive warden swaps and scene loads; 3 pips give a maxHp of 60. Saves store the
	/// count above 3 as health upgrades.
	/// </summary>
	private static int hpPips = 3;
	private static float hpPerPip { get { return 20f; } }
	#endregion
	#region Statics
	public static Player instance;

	// Number of motes the player has.
	public static int motes = 0;

	// A bool the save manager can set if a save file exists.
	public static bool loadSave = false;

	// Checked in OnLevelWasLoaded to indicate that this instance should self-destruct.
	public static bool destroyOnLoad = false;

	// Disables player jump control in certain areas.
	public static bool jumpDisabled = false;

	// Same thing.
	public static bool runDisabled = false;

	// Set when the player arrives from a campfire, so they spawn resting.
	public static bool cameFromCampfire = false;

	// When set, the player does not react to damage with flybacks or flinches.
	public static bool isExternallyControlled = false;
	
	// A colour state that all the lights in the level lerp back to when the player respawns at the checkpoint.
	private static Color	checkpointLightState;
	/// <summary>
	/// Checkpoint data captured by SetCheckpoint and applied by RestoreCheckpoint and VoidIn.
	/// </summary>
	private static Color	checkpointFogState;
	private static Vector3	checkpointPos;
	private static Quaternion	checkpointRot;

	/// <summary>
	/// Set by Respawn before the scene reloads, so StartAtSpawnpoint keeps the stored checkpoint
	/// instead of choosing a spawn point; StartAtSpawnpoint then clears it.
	/// </summary>
	private static bool		isRespawning;
	/// <summary>
	/// Tells the next Awake that a replacement warden is being created, so that Awake takes over
	/// the running instance instead of acting as a scene placeholder.
	/// </summary>
	private static bool		isShapeshifting;

	private static float	regenTimer;
	/// <summary>
	/// Level that regeneration refills up to: hp rounded up to the next multiple of hpPerPip, so
	/// only the partly emptied pip comes back.
	/// </summary>
	private static float	hpRegenCutoff;

	/// <summary>
	/// Stops VoidOut from starting a second VoidIn while the player stays below the kill height.
	/// </summary>
	private static bool		voiding;

	/// <summary>
	/// Value that vulnerable returns to after dodges, flinches, flybacks and respawns; clearing it
	/// keeps the player invulnerable.
	/// </summary>
	public static bool debugVulnerability = true;

	/// <summary>
	/// Maximum health derived from the pip count; 5 pips give 100.
	/// </summary>
	public static float maxHp { get { return hpPerPip * hpPips; } }
	public static float hp { get; private set; }
	private static float stunTimer;
	#endregion

	#region Normals
	public Player.States state { get; protected set; }
	[HideInInspector]
	public float poisonIntensity;

	/// <summary>
	/// Loudness derived from per-frame movement. It jumps up to finalVel's magnitude times 20 and
	/// eases back down from there. Jumps and landings set floors of 5, 9 or 13, and the inactive
	/// state forces it to 0.
	/// </summary>
	public float noiseLevel { get; private set; }
	public float threatLevel { get; private set; }

	/// <summary>
	/// Squared horizontal magnitude of the requested velocity, before collisions; adjustedSpeed is
	/// the squared speed the controller actually achieved.
	/// </summary>
	public float rawSpeed { get { return Flatten(vel).sqrMagnitude; } }
	public float adjustedSpeed { get { return cc.velocity.sqrMagnitude; } }

	public static bool isFullHp { get { return Player.hp >= Player.maxHp; } }
	private static bool isDead { get { return Player.hp <= 0f; } }

	/// <summary>
	/// 1 right after a warden power is used, falling to 0 when the next one is ready.
	/// </summary>
	public static float stunRatio { get { return stunTimer / stunCooldown; } }

	private bool slingCalledBack;

	// LEVERAGE INVENTORY
	[SerializeField, ReadOnly]
	private List<NewWeapon> _inventory = new List<NewWeapon>(3);
	/// <summary>
	/// Up to three carried weapons; PickupWeaponCallback treats the list's initial capacity of 3 as
	/// full.
	/// </summary>
	private List<NewWeapon> inventory { get { return _inventory; } }

	public NewWeapon activeWeapon { get; private set; }
	/// <summary>
	/// -1 when no weapon is active or the active weapon is not in the list.
	/// </summary>
	private int activeWeaponIndex { get { return inventory.IndexOf(activeWeapon); } }

	private NewWeapon weaponPickup;
	/// <summary>
	/// Weapon chosen by EquipWeapon; EquipWeaponCallback, run directly or from the draw animation,
	/// puts it in hand.
	/// </summary>
	private NewWeapon desiredWeapon;
	private bool weaponDrawn;

	public Player[] wardenPrefabs;

	public Player.Locators locators;

	/// <summary>
	/// The same object as target when that target is an enemy, otherwise null. It is used to detect
	/// a kill for the slow-motion effect.
	/// </summary>
	private EnemyScript targetEnemy;

	/// <summary>
	/// Displacement passed to the controller on the last frame, in world space.
	/// </summary>
	public Vector3 finalVel { get; private set; }
	internal float moveSpeed { get; private set; }

	public bool isTargeting { get; private set; }

	public AnimatorClipInfo[] currentBaseLayerClips { get { return anim.GetCurrentAnimatorClipInfo(0); } }

	/// <summary>
	/// Zone transform that CheckGrab last found; ClimbInit faces and snaps to it.
	/// </summary>
	private Transform climbObject;
	public int numAttacks { get; private set; }
	public int numJumps { get; private set; }

	// The animator root motion bool puppets position deltas.
	public bool rootMotion { get; private set; }

	public bool flyingBack { get; private set; }

	// Animation References
	public Animator faceAnim;

	// Hair objects swapped depending on the worn hat
	public GameObject fullHairObj;
	public GameObject hatHairObj;

	// Velocity curve used when dodging while targeting
	public AnimationCurve dodgeCurve;

	//Headtracking
	private Transform headIKtracker;
	private PointOfInterest lookTarget;

	//Context Use
	private Holdable currentHoldable;
	private GenericUseTrigger genericUseObject;
	private bool canHoist, canUse;

	// Leverage Checks
	private bool isWalking;
	private bool canCombo;
	// Repress this per attack.
	private bool canAttackTurn;

	// input controls
	public bool debugThis;
	/// <summary>
	/// Stick input clamped to length 1; x is sideways, y is forward.
	/// </summary>
	private Vector2 inputVel;

	/// <summary>
	/// One-shot flags. Each action sets its flag false when used, and the state updates re-arm it
	/// only once the button is released, so holding a button does not repeat the action.
	/// </summary>
	private bool
		canJump = true,
		canDodge = true,
		canAttack = true,
		canAbility;
	/// <summary>
	/// alignMoveToCam makes vel relative to the camera rig instead of the player; faceMoveDirection
	/// turns the player toward its motion; useGravity lets UpdateGravity run.
	/// </summary>
	private bool
		alignMoveToCam = true,
		faceMoveDirection = true,
		useGravity = true;
	private bool
		isInWater,
		isSprinting,
		isCarryingHoldable;
	private bool
		aButtonLit,
		bButtonLit,
		xButtonLit,
		yButtonLit;

	/// <summary>
	/// Requested velocity in units per second, in camera space or player space depending on
	/// alignMoveToCam. State code writes x and z; gravity writes y.
	/// </summary>
	private Vector3 vel;
	/// <summary>
	/// Extra sliding velocity built up on slopes steeper than the controller's slope limit.
	/// </summary>
	private Vector3 slopeVel;
	/// <summary>
	/// Per-frame position change taken from the animator in OnAnimatorMove; it is added to the move
	/// only while rootMotion is set.
	/// </summary>
	private Vector3 rootVel;
	/// <summary>
	/// Normal of the last ground contact, taken from OnControllerColliderHit and tested against the
	/// slope limit.
	/// </summary>
	private Vector3 groundNormal;
	private Vector3 previousFwd;

	/// <summary>
	/// jumpStartHeight and currentJumpHeight track the highest rise above the takeoff point, which
	/// limits the held-button boost.
	/// </summary>
	private float jumpStartHeight;
	private float currentJumpHeight;
	private float jumpBoostTimer;
	private float forwardBoost;
	/// <summary>
	/// Holds the takeoff height during a jump and becomes the drop in height at landing;
	/// int.MinValue makes a landing count as no fall.
	/// </summary>
	private float fallDist;
	private float headLookWeight;

	/// <summary>
	/// Counts down from groundedDelay; isGrounded reads it as true while it is positive.
	/// </summary>
	private float groundedTimer;
	/// <summary>
	/// Positive after a climb ends; canClimb allows a grab only once it reaches 0.
	/// </summary>
	private float climbTimer;
	/// <summary>
	/// Remaining time of the current facial emote, passed to the face animator as EmoteTime.
	/// </summary>
	private float faceTimer;
	/// <summary>
	/// Counts down only while standing still in the default locomotion state and is reset to 5
	/// otherwise. At or below 0, idle animations play and the eyes wander.
	/// </summary>
	private float idleTimer;

	// Eye animation values
	private Vector2 idleEyeTarget = new Vector2();
	private Vector2 idleEyePos = new Vector2();

	// Cylinder Values
	private readonly Vector3 cylCenterFull = Vector3.up;
	private readonly Vector3 cylCenterHalf = Vector3.up * 0.5f;

	// Projectile prefabs
	private GameObject bulletPrefab;
	private GameObject gustPrefab;

	// Hat asset ref
	private Hat hat;

	// Torch lights
	private FlickeringFire[] torchLights;

	// Torch ref.
	private Torch torch;

	public bool torchLit { get { return torch && torch.lit; } }
	#endregion
	#endregion

	#region Monobehaviours
	/// <summary>
	/// Decides the role of a newly loaded player object. With no instance, it becomes the
	/// persistent one, either loading the save (which spawns the saved warden and hands over to it)
	/// or starting a new game. With isShapeshifting set, it replaces the running instance at that
	/// instance's position. Otherwise it is a placeholder placed in a scene: the existing instance
	/// moves to the placeholder's spawn position and the placeholder is destroyed.
	/// </summary>
	private void Awake ()
	{
		if (!instance) {
			Debug.Log (name + ".Awake() - claiming instance", this);
			BecomeWardenInstance ();
			// Loading path: LoadSaveState sets isShapeshifting and instantiates the saved warden
			// prefab. Awake runs during Instantiate, so that prefab takes over through the
			// shapeshifting branch below.
			if (loadSave && SaveSystem.state != null) {
				// Load, if available
				SetCheckpoint (transform);
				TransitionIntoLevel ();
				LoadSaveState ();
				FirstTimeInit ();
			} else {
				// New game
				SaveSystem.state = new GameSave ();
				// The new save must exist before FirstTimeInit, since IncrementPlayTime writes
				// into SaveSystem.state, and before LoadInventory reads its weapon lists.
				SetCheckpoint (transform);
				FirstTimeInit ();
				TransitionIntoLevel ();
				LoadInventory ();
			}
		} else if (isShapeshifting) {
			Debug.Log (name + ".Awake() - shapeshifting", this);
			isShapeshifting = false;
			// The replacement takes the old instance's position and rotation before destroying it;
			// statics such as hp and the checkpoint carry over unchanged.
			Teleport (instance.transform.position, instance.transform.rotation);
			Destroy (instance.gameObject);
			BecomeWardenInstance ();
			// Only warden-level setup runs here. hp is kept, unlike FirstTimeInit, which refills
			// it.
			NewWardenInit ();
			OnWardenSwitchTrigger.WardenSwitch ();
			InactiveInit ("animState?", "TRANSFORMLift");
			LoadInventory ();
		} else {
			// If the scene is being initialized with a new player object, cannibalize it.
			Debug.Log (name + " awake - scene placeholder", this);
			// Runs on the persistent instance, with this placeholder's transform as the fallback
			// spawn location.
			instance.StartAtSpawnpoint (transform);
			instance.NewSceneInit ();
			instance.TransitionIntoLevel ();
			Destroy (gameObject);
		}
	}

	/// <summary>
	/// Unparenting comes first because DontDestroyOnLoad only keeps root objects alive across scene
	/// loads.
	/// </summary>
	private void BecomeWardenInstance ()
	{
		instance = this;
		transform.parent = null;
		DontDestroyOnLoad (gameObject);
	}

	/// <summary>
	/// Per-frame order matters. Input is read first, the state update then writes vel, gravity
	/// changes vel.y, movement applies the result, and health, animation and inventory read it
	/// afterwards.
	/// </summary>
	private void Update ()
	{
		// A player marked for destruction stays idle until OnLevelWasLoaded removes it.
		if (destroyOnLoad) {
			return;
		}

		// Player input is processed localised in Player, but we also check the
		// pause bool here to shut down the control work in states that shouldn't
		// process input when the game is paused.
		if (!CamRig.gamePaused) {
			UpdateInput ();
			GhostTargeting ();
			switch (state) {
			case States.standing:
				StandUpdate ();
				break;
			case States.jumping:
				JumpUpdate ();
				break;
			case States.crouching:
				CrouchUpdate ();
				break;
			case States.attacking:
				AttackUpdate ();
				break;
			case States.balancing:
				BalanceUpdate ();
				break;
			case States.climbing:
				ClimbUpdate ();
				break;
			}

			UpdateGravity ();
			UpdateMovement ();
			UpdateHealth ();
			UpdateAnimation ();
			UpdateInventory ();

			if (isTargeting) {
				UpdateTargeting ();
			}
		}

		// The HUD keeps updating while the game is paused.
		UpdateGUI ();

		// Input maps in category 1 are enabled only while the cursor is hidden.
		WardenBehaviour.rewired.controllers.maps.SetMapsEnabled (!Cursor.visible, 1);
	}
	#endregion

	#region First Transition
	/// <summary>
	/// If the player is respawning, keeps the current checkpoint. Otherwise, will spawn at the
	/// spawn point with the stored name if one exists in the scene. If not, it will spawn
	/// at the default instance location in the scene.
	/// </summary>
	/// <param name="defaultPos">Default position to recieve if there are no spawn points named.</param>
	private void StartAtSpawnpoint (Transform defaultPos)
	{
		// A respawn keeps the checkpoint stored before the scene reload, and the flag is consumed
		// here.
		if (isRespawning) {
			isRespawning = false;
		} else if (spawnPoint == string.Empty) {
			Debug.Log ("Spawning player at default instance location as no spawn point was specified.");
			SetCheckpoint (defaultPos);
		} else if (GameObject.Find ("SpawnPoints/" + spawnPoint)) {
			SetCheckpoint (GameObject.Find ("SpawnPoints/" + spawnPoint).transform);
		} else {
			Debug.LogWarning ("No spawn point with name " + spawnPoint +
			" found in scene " + WardenSceneManager.sceneName + "!", gameObject);
			SetCheckpoint (defaultPos);
		}

		// Every branch ends by teleporting to the checkpoint and restoring its light and fog
		// colours.
		RestoreCheckpoint ();
	}

	/// <summary>
	/// Runs initialization that should only be done one time, on instance load.
	/// </summary>
	private void FirstTimeInit ()
	{
		// hp must be set before SetRegenCutoff, which rounds it up to a pip boundary.
		hp = maxHp;
		SetRegenCutoff ();

		NewWardenInit ();
		NewSceneInit ();
	}

	/// <summary>
	/// Initializes this instance as a new warden.
	/// </summary>
	private void NewWardenInit ()
	{
		// Basic coroutines
		StartCoroutine (RunBlinking ());
		// These loops run on this object; a warden that replaces it starts its own set in its own
		// NewWardenInit.
		StartCoroutine (RunCombatMusic ());
		StartCoroutine (RunIdleBehaviours ());
		StartCoroutine (IncrementPlayTime ());

		// Get wardrobe adjustments in place
		headIKtracker = new GameObject ().transform;
		headIKtracker.name = "PlayerHeadIKTracker_RUNTIME";
		headIKtracker.SetParent (transform);
		// The tracker starts at the world point equal to the forward vector. OnAnimatorIK then
		// eases it toward head height in front of the player.
		headIKtracker.position = transform.forward;

		// The default hair stays shown until EquipHat picks a variant.
		fullHairObj.SetActive(true);
		hatHairObj.SetActive(false);

		// Check that things are in the inspector
		if (!locators.VerifyLocators ()) {
			Debug.LogError (name + "'s locators have not been set in the inspector!");
			Debug.Break ();
		}

		bulletPrefab = Resources.Load<GameObject> ("SlingProjectile");
		gustPrefab = Resources.Load<GameObject> ("GustProjectile");

		// GiveTorch returns early if a torch already exists, so calling it again in NewSceneInit
		// does not create a second one.
		if (GetProgressFlag.CheckFlag (eProgressFlags.Warden_HasTorch)) {
			GiveTorch ();
		}

		// Collected after GiveTorch, so any fire lights on a newly given torch are included.
		torchLights = GetComponentsInChildren<FlickeringFire> ();

		ManuallySetSoapboxManager (transform.FindChild ("Soapbox").GetComponentInChildren<SolriVia.SoapboxManager>());
		GenericUseTrigger.RefreshWorksForWardens ();

		// Target candidate lists depend on wardenForm, so they are rebuilt for each new warden.
		AssignTargetGroups ();

		ResetTimescale ();
	}

	/// <summary>
	/// This method is called when a player is placed in a new scene.
	/// </summary>
	private void NewSceneInit ()
	{
		// Keeps only the yaw, so the player stands upright after a transition.
		eul = new Vector3 (0f, eul.y, 0f);

		if (GetProgressFlag.CheckFlag (eProgressFlags.Warden_HasTorch)) {
			GiveTorch ();
		}

		// The HUD torch icon is visible only when a torch is carried.
		WardenBehaviour.uGUI.weapons.torchIcon.icon.color = torch ? Color.white : Color.clear;

		ManuallySetSoapboxManager (transform.FindChild ("Soapbox").GetComponentInChildren<SolriVia.SoapboxManager>());

		ResetTimescale ();

		// Gameplay locks and hides the cursor, which lets Update enable the input maps in category
		// 1.
		Cursor.lockState = CursorLockMode.Locked;
		Cursor.visible = false;
	}
	#endregion

	#region Transitions
	private void OnLevelWasLoaded ()
	{
		// The flag is cleared before Destroy so that a later player object runs Update normally.
		if (destroyOnLoad) {
			ResetStats ();
			destroyOnLoad = false;
			Destroy (gameObject);
		}
	}

	private IEnumerator RunBlinking ()
	{
		// Blinking pauses while dead and goes on after the respawn.
		while (true) {
			if (!isDead) SetFace ("Blink", 0.5f);
			// Blinks come at random intervals of 2 to 8 seconds of scaled time.
			yield return new WaitForSeconds (Random.Range (2f, 8f));
		}
	}
	#endregion

	#region Standing State
	/// <summary>
	/// Returns the player to normal ground control from any other state. It does nothing while dead
	/// or during a cutscene, so animation-event or Invoke calls made in those moments are dropped.
	/// It restores vulnerability, targetability, gravity and camera-relative movement, and restarts
	/// the holding or default idle animation.
	/// </summary>
	private void StandInit ()
	{
		if (isDead) {
			return;
		}
		if (CutsceneCameraTween.cutsceneRunning) {
			return;
		}

		if (debugThis) {
			Debug.Log (name + ".StandInit", this);
		}

		forwardBoost = 0f;
		anim.speed = 1f;

		state = States.standing;
		rootMotion = false;

		vulnerable = debugVulnerability;
		targetable = useGravity = alignMoveToCam = true;
		SetFace ("Blink", -1f);

		if (isCarryingHoldable) {
			anim.CrossFade ("HoldableIdle(BlendTree)", 0.1f);
		} else {
			anim.SetTrigger ("Default");
		}

		// Sprint carries over only if its button is still held when standing resumes.
		isSprinting = WardenBehaviour.rewired.GetButton ("Sprint");
		// While locked on, the player keeps facing the target instead of its motion.
		faceMoveDirection = !isTargeting;

	}

	/// <summary>
	/// Standing controller. It picks the speed, eases vel toward the stick, then checks actions in
	/// priority order, returning after each so only one starts per frame.
	/// </summary>
	private void StandUpdate ()
	{
		// The first matching condition wins: walk speed when running is disabled; wading speed in
		// water, while carrying, or while locked on; then sprint, the walk toggle, and otherwise
		// run.
		if (runDisabled) {
			moveSpeed = walkSpeed;
		} else if (isInWater) {
			moveSpeed = wadeSpeed;
		} else if (isCarryingHoldable) {
			moveSpeed = wadeSpeed;
		} else if (isTargeting) {
			moveSpeed = wadeSpeed;
		} else if (isSprinting) {
			moveSpeed = sprintSpeed;
		} else if (isWalking) {
			moveSpeed = walkSpeed;
		} else {
			moveSpeed = runSpeed;
		}
		
		// Acceleration of 30 units/s², so going from rest to runSpeed 8 takes about 0.27 s.
		vel.x = Mathf.MoveTowards(vel.x, inputVel.x * moveSpeed, Time.deltaTime * 30f);
		vel.z = Mathf.MoveTowards(vel.z, inputVel.y * moveSpeed, Time.deltaTime * 30f);

		// Sprint cancels itself once the requested speed drops below 1.
		if (isSprinting && vel.sqrMagnitude < 1f) {
			isSprinting = false;
		}
		
		if (WardenBehaviour.rewired.GetButtonDown("Walk")) {
			isWalking = !isWalking;
		} else if (!isTargeting && WardenBehaviour.rewired.GetButtonDown ("Sprint")) {
			isSprinting = !isSprinting;
		} else if (WardenBehaviour.rewired.GetButtonDown("Look")) {
			InactiveInit();
			CamRig.BeginFirstperson(true);
		}
		
		// Climbing starts only with empty hands and after the post-climb delay; CheckGrab also
		// records which zone to use.
		if (!isCarryingHoldable && canClimb && CheckGrab()) {
			ClimbInit();
			return;
		}

		// While carrying a holdable, Attack throws it, and the later jump, dodge and attack checks
		// are skipped.
		if (isCarryingHoldable && WardenBehaviour.rewired.GetButtonDown("Attack")) {
			ThrowHoldable();
			return;
		}

		if (canJump && !isCarryingHoldable && WardenBehaviour.rewired.GetButtonDown("Jump")) {
			JumpInit();
			return;
		}

		if (canDodge && !isCarryingHoldable && WardenBehaviour.rewired.GetButtonDown("Crouch")) {
			// The dodge choice uses the controller's actual speed. Above 4 it dodges or slides.
			// While locked on, any speed above 0.5 dodges. When still and not locked on, it
			// crouches. Locked on and nearly still, the press does nothing.
			if (cc.velocity.magnitude > 4f) {
				DodgeInit();
			} else if (isTargeting) {
				if (cc.velocity.magnitude > 0.5f) {
					DodgeInit();
				}
			} else {
				CrouchInit();
			}
			return;
		}
		
		if (canAttack && !isCarryingHoldable && WardenBehaviour.rewired.GetButtonDown("Attack")) {
			AttackInit ();
			return;
		}

		// The ability button is polled with GetButton but gated by canAbility, which the release
		// check below re-arms.
		if (!isTargeting && WardenBehaviour.rewired.GetButtonDown("Target")) {
			StartTargeting();
		} else if (canAbility && target != null && !isCarryingHoldable && WardenBehaviour.rewired.GetButton("Ability")) {
			TargetUseWardenPower();
		} else if (WardenBehaviour.rewired.GetButtonDown("SwitchLeft")) {
			TrySwitchWarden(-1);
		} else if (WardenBehaviour.rewired.GetButtonDown("SwitchRight")) {
			TrySwitchWarden(1);
		}

		// Use acts on one thing, in this order: drop what is carried, pick up a holdable, pick up
		// a weapon, or trigger a use zone (sheathing the weapon first if the zone asks for it).
		if (canUse && WardenBehaviour.rewired.GetButtonDown("Use")) {
			canUse = false;
			if (isCarryingHoldable) {
				DropHoldable();
			} else if (canPickupHoldable) {
				PickupHoldable();
			} else if (canPickupWeapon) {
				PickupWeapon(weaponPickup, false);
			} else if (canGenericUse) {
				if (genericUseObject.sheatheWeapon) {
					SheatheActiveWeapon(true);
				}
				genericUseObject.Trigger();
			}
			return;
		}

		// These re-arm checks are reached only on frames where no action returned early.
		if (!WardenBehaviour.rewired.GetButton("Jump") && isGrounded) {
			canJump = true;
		}

		if (!WardenBehaviour.rewired.GetButton("Attack")) {
			canAttack = true;
		}

		if (!WardenBehaviour.rewired.GetButton("Crouch")) {
			canDodge = true;
		}

		if (!WardenBehaviour.rewired.GetButton("Ability")) {
			canAbility = true;
		}

		if (!WardenBehaviour.rewired.GetButton("Use")) {
			canUse = true;
		}
	}

	/// <summary>
	/// Without a lock, shows the reticle on the best candidate each frame while standing or
	/// balancing, so the player sees what a lock would pick.
	/// </summary>
	private void GhostTargeting ()
	{
		if (isTargeting || GetProgressFlag.CheckFlag(eProgressFlags.Neg_HideTargetReticle)) {
			return;
		}

		if (state != States.standing && state != States.balancing) {
			TargetReticle.NoTarget ();
			return;
		}

		EvaluateTargets ();
		if (target != null) {
			TargetReticle.ChangeTarget (target.transform, TargetReticle.Modes.active);
		} else {
			target = targetEnemy = null;
			TargetReticle.NoTarget ();
		}
	}

	/// <summary>
	/// Locks onto the best candidate, or onto the player itself when none qualifies, so the lock
	/// and the targeting camera still hold. A locked point of interest gets +10 priority, which
	/// draws the head look toward it; EndTargeting removes the same 10.
	/// </summary>
	private void StartTargeting ()
	{
		if (GetProgressFlag.CheckFlag(eProgressFlags.Neg_HideTargetReticle)) {
			return;
		}

		sound.Play ("LockOn");
		isTargeting = true;
		faceMoveDirection = isSprinting = false;

		EvaluateTargets ();
		if (target != null) {
			TargetReticle.ChangeTarget(target.transform, TargetReticle.Modes.active);
			if (target.poi) {
				target.poi.priority += 10;
			}
		} else {
			targetEnemy = null;
			target = this;
			TargetReticle.NoTarget ();
		}
		CamRig.BeginTargeting ();
	}

	/// <summary>
	/// Chooses the candidate closest on screen to a point a quarter of the screen height above
	/// centre; on a 1920 by 1080 view that point is (960, 810). A candidate must be under 18 m away
	/// head to head, targetable, and have a line to it clear of level geometry. It must also lie
	/// within one screen height of that point, since the search starts with that distance as the
	/// best.
	/// </summary>
	private void EvaluateTargets ()
	{
		target = null;
		float closestDistToScreenCenter = CamRig.activeCam.pixelHeight;
		
		foreach (List<WEntity> potentialTGs in potentialTargets) {
			foreach (WEntity tg in potentialTGs) {
				// Sling rings count only once the sling has been obtained.
				if (tg is SlingRingTarget && !GetProgressFlag.CheckFlag (eProgressFlags.Warden_HasSling)) {
					continue;
				}

				// Objects on the Player layer are never candidates.
				if (tg.gameObject.layer == (int)WardenLayers.Player) {
					continue;
				}
				
				if (Vector3.Distance (tg.head.pos, head.pos) < maxTargetDist && tg.targetable &&
					!Physics.Linecast (head.pos, tg.head.pos, LayerMask.GetMask ("Level/LevelGeom"))) {
					
					float targetScreenCenterDist = Vector2.Distance (
							new Vector2 (CamRig.activeCam.WorldToScreenPoint (tg.head.pos).x,
									CamRig.activeCam.WorldToScreenPoint (tg.head.pos).y),
							(new Vector2 (CamRig.activeCam.pixelRect.size.x,
									CamRig.activeCam.pixelRect.size.y) / 2) + Vector2.up * (CamRig.activeCam.pixelHeight / 4));
					
					if (targetScreenCenterDist < closestDistToScreenCenter) {
						closestDistToScreenCenter = targetScreenCenterDist;
						// targetEnemy stays null when the winner is not an enemy.
						targetEnemy = tg as EnemyScript;
						target = tg;
					}
				}
			}
		}
	}

	/// <summary>
	/// Head-to-head distance; both callers check that target is set first.
	/// </summary>
	private float DistanceToTarget ()
	{
		return Vector3.Distance (target.head.pos, head.pos);
	}

	/// <summary>
	/// Ends the lock when the target is gone, beyond 19.8 m, or the target button is released.
	/// Killing the locked enemy with the HUD visible drops time to 0.3 speed. Invoke counts scaled
	/// time, so the 0.3 s delay lasts about 1 s of real time.
	/// </summary>
	private void UpdateTargeting ()
	{
		if (!target || !isTargeting) {
			EndTargeting ();
			return;
		}
		
		if (state != States.dodging) {
			// Dodges drive their own animation, so the forward blend value is fed only outside
			// them.
			anim.SetFloat ("ZScale", vel.z);
		}

		if (DistanceToTarget () > maxTargetDist * 1.1f) {
			EndTargeting ();
		} else if (targetEnemy != null && targetEnemy.isDead && !UGUIManager.guiHidden) {
			Time.timeScale = 0.3f;
			sound.Play ("SlowMo");
			Invoke ("ResetTimescale", 0.3f);
			EndTargeting ();
		} else if (!WardenBehaviour.rewired.GetButton ("Target")) {
			EndTargeting ();
		}
	}

	/// <summary>
	/// Releases the camera, reticle and point-of-interest priority, and hands facing back to
	/// movement.
	/// </summary>
	private void EndTargeting ()
	{
		sound.Play ("LockOff");
		CamRig.EndTargeting ();
		// A lock on the player itself never added priority, so nothing is removed for it.
		if (target && target != this && target.poi) {
			target.poi.priority -= 10;
		}
		target = targetEnemy = null;
		TargetReticle.NoTarget ();
		isTargeting = false;
		// Don't snap back to facing the movement direction while flying back, since that takes priority.
		if (state != States.flyback) {
			faceMoveDirection = true;
		}
		anim.SetFloat ("XScale", 0f);
		anim.SetFloat ("ZScale", 0f);
	}
	#endregion

	#region Jumping State
	/// <summary>
	/// Starts a jump, or a fall when falling is true, and records the takeoff height for fall
	/// damage. Nothing happens while time is stopped. Jumps (not falls) are blocked while
	/// jumpDisabled is set. Passing fallDamage false makes the landing harmless.
	/// </summary>
	private void JumpInit (bool falling = false, bool fallDamage = true)
	{
		if (Time.timeScale <= float.Epsilon) {
			return;
		}
		if (jumpDisabled && !falling) {
			return;
		}

		state = States.jumping;
		jumpStartHeight = pos.y;

		if (falling) {
			anim.SetTrigger ("Fall");
			jumpBoostTimer = 0f;
		} else {
			// A jump starts at 8 upward here, and JumpUpdate boosts it while the button is held.
			vel.y = jumpStrength;
			anim.SetTrigger ("Jump");
			PlayVoice ("JumpStartVO");
			sound.Play ("Jump");

			++numJumps;
			jumpBoostTimer = jumpBoostDelay;
			currentJumpHeight = 0f;
		}

		// This is used to scale damage based on how long the trip down was, so this
		// is the place it is actually set.
		if (fallDamage) {
			fallDist = transform.position.y;
		} else {
			// Set the fall distance to the minimum int so that it will trigger no damage at landing.
			fallDist = int.MinValue;
		}

		canJump = isGrounded = false;
		anim.ResetTrigger("Default");

		// Move speed can be different per situation
		moveSpeed = 8f;

		// A jump is at least this loud; UpdateMovement then eases the level down.
		if (noiseLevel < 5f) {
			noiseLevel = 5f;
		}
	}

	/// <summary>
	/// Air control sets horizontal vel directly from the stick, with no easing.
	/// </summary>
	private void JumpUpdate ()
	{
		vel.x = inputVel.x * moveSpeed;
		vel.z = inputVel.y * moveSpeed;

		jumpBoostTimer -= Time.deltaTime;

		if (currentJumpHeight < pos.y - jumpStartHeight) {
			currentJumpHeight = pos.y - jumpStartHeight;
		}

		// Holding jump adds (8 + 1) × dt per frame, so the net vertical acceleration is -22 + 9 =
		// -13 until the rise reaches 2 m or the button is released.
		if (currentJumpHeight < 2f && WardenBehaviour.rewired.GetButton ("Jump")) {
			vel.y += jumpStrength * Time.deltaTime + Time.deltaTime;
		} else {
			canJump = true;
		}

		// Ledges and climb zones can be caught in mid-air.
		if (canClimb && CheckGrab ()) {
			ClimbInit ();
		}
		
		if (cc.isGrounded) {
			JumpEnd ();
		}
	}

	/// <summary>
	/// Applies landing effects by fall height, measured as takeoff height minus landing height.
	/// Under 5 m returns to standing; 5 to 7 m plays a soft landing that holds for 1.2 s; 7 m or
	/// more hurts for twice the drop. A fall from y 10 to y 2 is 8 m and deals 16 damage, followed
	/// by the hard landing animation if the player survives.
	/// </summary>
	private void JumpEnd ()
	{
		if (isCarryingHoldable) {
			DropHoldableCallback ();
		}

		if (isInWater) {
			LandInWater ();
		} else {
			sound.Play ("JumpLand");
			SparklerManager.Emit ("DustPuff", transform.position, 10);
		}

		// With fallDist at int.MinValue, this subtraction gives a large negative number, which
		// lands in the first branch.
		fallDist = -(transform.position.y - fallDist);

		if (fallDist < 5f) {
			StandInit ();
			if (noiseLevel < 5f) {
				noiseLevel = 5f;
			}
		} else if (fallDist < 7f) {
			InactiveInit ("animState?", "HitGroundSoft", "idleTime?", 1.2f);
			PlayVoice ("JumpLandVO");
			if (noiseLevel < 9f) {
				noiseLevel = 9f;
			}
		} else {
			if (debugThis) {
				Debug.Log ("Player has done a long fall");
			}

			PlayVoice ("HurtInjuryVO");
			sound.Play ("JumpLandHeavy");
			// Passed as no flinch and no reaction, so a damaging landing never triggers a flyback,
			// even above 15 damage.
			Hurt ((int)fallDist * 2, DamageTypes.none, Vector3.zero, false, "HITGROUNDDEAD", false);
			if (!isDead) {
				instance.InactiveInit ("animTrigger?", "HardLanding", "idleTime?", 1f);
			}
			if (noiseLevel < 13f) {
				noiseLevel = 13f;
			}
		}
	}
	#endregion

	#region Crouching State
	/// <summary>
	/// Stops horizontal motion and halves the capsule so the player fits under low geometry.
	/// </summary>
	private void CrouchInit ()
	{
		vel.x = vel.z = 0f;
		forwardBoost = 0.01f;
		
		state = States.crouching;
		
		anim.SetTrigger("Crouch");
		anim.ResetTrigger("Default");
		
		cc.height = cylHeightHalf;
		cc.center = cylCenterHalf;
	}

	private void CrouchUpdate ()
	{
		forwardBoost = 0f;

		vel.x = inputVel.x * crawlSpeed;
		vel.z = inputVel.y * crawlSpeed;
		
		// A 0.1 m sphere at 1.5 m height tests for headroom. While it is blocked the player crawls
		// and cannot stand up, even with crouch released.
		if (Physics.CheckSphere (transform.position + Vector3.up * 1.5f, 0.1f, LayerMask.GetMask ("Level/LevelGeom"))) {
			anim.SetBool ("Crawling", true);
			return;
		}

		anim.SetBool ("Crawling", false);

		if (!WardenBehaviour.rewired.GetButton("Crouch")) {
			CrouchEnd();
		}
	}

	private void CrouchEnd ()
	{
		// The capsule is restored before StandInit, so standing collides at full height.
		cc.height = cylHeightFull;
		cc.center = cylCenterFull;

		anim.ResetTrigger ("Crouch");
		StandInit ();
	}
	#endregion

	#region Dodging State
	/// <summary>
	/// Locked on, a dodge uses player-space velocity from dodgeCurve, which is why alignMoveToCam
	/// is turned off. Otherwise it is a slide: forwardBoost scales rollSpeed by current speed over
	/// runSpeed, giving 19 at run speed 8 and about 30.9 at sprint speed 13, and the capsule is
	/// halved. DodgeEndHack is scheduled 2 s later for slides only.
	/// </summary>
	private void DodgeInit ()
	{
		if (Time.timeScale <= float.Epsilon) {
			return;
		}

		vel = Vector3.zero;

		if (isTargeting) {
			alignMoveToCam = false;
			anim.SetTrigger ("Dodging");
		} else {
			forwardBoost = rollSpeed * (cc.velocity.magnitude / runSpeed);
			anim.SetTrigger ("Slide");

			cc.height = cylHeightHalf;
			cc.center = cylCenterHalf;

			Invoke ("DodgeEndHack", 2f);
		}

		SparklerManager.Emit ("DustPuff", pos, 10);

		rootMotion = canDodge = false;
		state = States.dodging;
		sound.Play ("Roll");

		// DodgeUpdate runs each frame until the state leaves dodging.
		StartCoroutine(DodgeUpdate ());
	}

	/// <summary>
	/// The direction is captured once from the stick and camera rig; a neutral stick gives a zero
	/// direction and no directional movement.
	/// </summary>
	private IEnumerator DodgeUpdate ()
	{
		Vector3 dodgeDirWorldSpace = CamRig.GetRigOrientation () * new Vector3 (inputVel.x, 0f, inputVel.y).normalized;
		Vector3 dodgeDirPlayerSpace = transform.InverseTransformDirection(dodgeDirWorldSpace);

		float angleToTarget = AngleSignedDeg(fwd, dodgeDirWorldSpace, Vector3.up);
		anim.SetFloat ("targetRot", angleToTarget);

		// Invulnerable for the first 0.2 s.
		vulnerable = false;

		float t = 0f;
		while (state == States.dodging) {
			t += Time.deltaTime;
			
			if (t > 0.2f) {
				vulnerable = debugVulnerability;
			}
			
			// After 0.4 s an attack cancels the dodge. After 0.85 s, crouch with the stick held
			// starts a new dodge with a fresh coroutine, and this one ends.
			if (t > 0.4f && WardenBehaviour.rewired.GetButtonDown ("Attack")) {
				DodgeEnd();
				AttackInit();
				yield break;
			}
			
			if (t > 0.85f && WardenBehaviour.rewired.GetButtonDown ("Crouch") && inputVel.sqrMagnitude > 0.1f) {
				DodgeInit();
				yield break;
			}

			if (isTargeting) {
				Vector3 dodgeVel = dodgeDirPlayerSpace * dodgeCurve.Evaluate (t);
				vel = new Vector3 (dodgeVel.x, vel.y, dodgeVel.z);
			} else {
				// The slide boost decays by about 3 percent per frame at 60 fps.
				forwardBoost *= 1f - Time.deltaTime * 2f;
				SparklerManager.Emit ("DustPuff", pos, 1);
			}

			// Holding Use while passing over a weapon picks it up instantly without leaving the
			// dodge.
			if (canPickupWeapon && WardenBehaviour.rewired.GetButton ("Use")) {
				PickupWeapon(weaponPickup, true);
			}
			
			yield return null;
		}
	}

	/// <summary>
	/// Pushes a slide that is still running after 2 s toward the crouch animation.
	/// </summary>
	private void DodgeEndHack ()
	{
		if (state != States.dodging) {
			return;
		}
		
		anim.SetTrigger ("Crouch");
	}

	/// <summary>
	/// Ignored once something else has made the player inactive. A slide ends in a crouch, so
	/// CrouchUpdate can keep the player low under geometry; a targeted dodge returns to standing.
	/// </summary>
	private void DodgeEnd ()
	{
		if (state == States.inactive) {
			return;
		}

		rootMotion = false;
		forwardBoost = 0f;
		
		cc.height = cylHeightFull;
		cc.center = cylCenterFull;
		
		if (!isTargeting) {
			CrouchInit ();
		} else {
			StandInit ();
		}
	}
	#endregion

	#region Attacking State
	/// <summary>
	/// Without a drawn weapon, an attack press draws the first carried weapon instead and leaves
	/// the attacking state.
	/// </summary>
	private void AttackInit ()
	{
		if (!canAttack || !activeWeapon || !weaponDrawn) {
			if (inventory.Count > 0) {
				EquipWeapon (inventory [0], false);
			}
			AttackEnd ();
			return;
		}

		vel.x = vel.z = 0f;
		state = States.attacking;
		rootMotion = true;
		canAttack = false;

		// Swing speed follows the weapon's multiplier; AttackEnd puts the animator back to 1.
		anim.speed = activeWeapon.speedMultiplier;
		ComboAttackInit ();
	}

	/// <summary>
	/// Each swing clears canCombo, and the ReadyForCombo animation event opens the window for the
	/// next one.
	/// </summary>
	private void ComboAttackInit ()
	{
		// Re-enable at the start of each swing.
		canAttackTurn = true;
		canCombo = false;
		++numAttacks;
		anim.SetTrigger ("Attack");
		// A shout face when a voice clip played, an angry face otherwise.
		if (PlayVoice(activeWeapon.twoHanded ? "HeavyAttackVO" : "AttackVO")) {
			SetFace ("Shout", 2f);
		} else {
			SetFace ("Angry", 1.5f);
		}
	}

	private void AttackUpdate ()
	{
		if (!isTargeting && WardenBehaviour.rewired.GetButtonDown("Target")) {
			StartTargeting();
		}

		// A 0.001 velocity is too small to move the player but makes rawSpeed positive. That lets
		// UpdateMovement turn toward the stick until EnableWeapon clears canAttackTurn when the
		// hit starts.
		if (canAttackTurn) {
			vel.x = inputVel.x * .001f;
			vel.z = inputVel.y * .001f;
		}
			
		if (activeWeapon && canCombo && WardenBehaviour.rewired.GetButtonDown("Attack")) {
			ComboAttackInit();
		}
	}

	/// <summary>
	/// Animation event that opens the combo window.
	/// </summary>
	[UsedImplicitly]
	private void ReadyForCombo ()
	{
		CanCombo ();
	}

	private void CanCombo ()
	{
		canCombo = true;
	}

	/// <summary>
	/// Returns to standing only when the state is attacking; after AttackInit's failed start the
	/// state is left unchanged.
	/// </summary>
	private void AttackEnd ()
	{
		canAttackTurn = true;
		forwardBoost = 0f;
		DisableWeapon ();
		anim.speed = 1f;

		anim.ResetTrigger ("Attack");

		if (state == States.attacking) {
			rootMotion = false;
			StandInit();
		}
	}
	#endregion

	#region Warden Powers
	/// <summary>
	/// Each form has one power (sling, flourish or fire), and the sling also needs its progress
	/// flag.
	/// </summary>
	private void TargetUseWardenPower ()
	{
		if (!target) {
			return;
		}

		switch (wardenForm) {
		case WardenForms.Tavian:
			if (GetProgressFlag.CheckFlag (eProgressFlags.Warden_HasSling)) {
				UsePower_Sling ();
			}
			break;
		case WardenForms.Medeira:
			UsePower_Flourish ();
			break;
		case WardenForms.Bitt:
			UsePower_Fire ();
			break;
		}
	}

	/// <summary>
	/// Sling rings can be shot at any time; other targets need the stun cooldown to be over, and
	/// shooting them restarts it.
	/// </summary>
	private void UsePower_Sling ()
	{
		if (target is SlingRingTarget) {
			StartCoroutine (InitShotput ());
		} else if (stunTimer <= 0f && target) {
			stunTimer = stunCooldown;
			StartCoroutine (InitShotput ());
		}
	}

	/// <summary>
	/// Holds a projectile in the right hand and turns toward the target until the FireSlingCallback
	/// animation event. It then launches from 1.6 m above the feet, aimed 1 m ahead when the lock
	/// is on the player itself. The burst is timed as hand-to-target distance over projectile speed
	/// (12 m at speed 24 gives 0.5 s) and is followed by a return to standing. It stops early if
	/// the projectile or target is gone.
	/// </summary>
	private IEnumerator InitShotput ()
	{
		sound.Play ("SlingShoot");
		PlayVoice ("ObjectThrowVO");
		InactiveInit ("animTrigger?", "ShootSling", "endTargeting?", false);
		canAbility = false;
		slingCalledBack = false;

		// Captured so a change of lock during the wind-up does not redirect the shot.
		WEntity shotputTarget = target;
		PlayerProjectile shotput = Instantiate (bulletPrefab).GetComponent<PlayerProjectile> ();
		shotput.transform.SetParent (locators.rHand);
		shotput.transform.localPosition = Vector3.zero;

		while (!slingCalledBack && shotputTarget) {
			fwd = Vector3.RotateTowards (fwd, Flatten (shotputTarget.pos - pos), 15f * Time.deltaTime, Time.deltaTime);
			yield return null;
		}

		if (shotput && shotputTarget) {
			shotput.transform.position = pos + Vector3.up * 1.6f;
			if (shotputTarget == this) {
				shotput.Init (shotput.pos + fwd);
			} else {
				shotput.Init (shotputTarget.head.pos);
			}
		} else {
			yield break;
		}

		yield return new WaitForSeconds (Vector3.Distance (locators.rHand.position, shotputTarget.head.pos) / shotput.speed);

		if (!shotput) {
			yield break;
		}

		shotput.Burst ();
		StandInit ();
	}

	/// <summary>
	/// Animation event that releases the wait in InitShotput.
	/// </summary>
	[UsedImplicitly]
	private void FireSlingCallback ()
	{
		slingCalledBack = true;
	}

	/// <summary>
	/// Flourish targets start a channel; other targets get a cooldown-gated cast, whose
	/// FireGustCallback event launches the gust.
	/// </summary>
	private void UsePower_Flourish ()
	{
		if (target is FlourishTarget) {
			StartCoroutine (ChannelFlourish ());
		} else if (stunTimer <= 0f && target) {
			stunTimer = stunCooldown;
			InactiveInit ("animTrigger?", "FlourishCast", "endTargeting?", false);
			canAbility = false;
		}
	}

	/// <summary>
	/// Channels every frame while the ability button is held, the player is alive and the lock is
	/// still a flourish target, drawing a beam from the right hand to the target's head.
	/// </summary>
	private IEnumerator ChannelFlourish ()
	{
		InactiveInit ("endTargeting?", false);
		anim.SetBool ("FlourishChannel", true);
		sound.Play ("Flourish");
		while (!isDead && target is FlourishTarget && WardenBehaviour.rewired.GetButton ("Ability")) {
			(target as FlourishTarget).Channel ();
			TwineRenderer.Play ("FlourishBeam", locators.rHand.position, target.head.pos);
			yield return null;
		}
		sound.Stop ("Flourish");
		anim.SetBool ("FlourishChannel", false);
		StandInit ();
	}

	/// <summary>
	/// Spawns the gust at the head, aimed at the target's head; nothing is fired if the lock was
	/// lost.
	/// </summary>
	[UsedImplicitly]
	private void FireGustCallback ()
	{
		if (target) {
			PlayVoice ("ObjectThrowVO");
			GameObject gust = Instantiate (gustPrefab, head.pos, transform.rotation) as GameObject;
			if (gust != null) {
				gust.GetComponent<PlayerProjectile> ().Init (target.head.pos);
			}
		}
	}

	/// <summary>
	/// Fire pots activate at once with a jump sound and end the lock. Other targets use the stun
	/// cooldown and the BittQuick animation, whose FireFlashCallback event delivers the stun.
	/// </summary>
	private void UsePower_Fire ()
	{
		if (target is FireFunnelPot) {
			PlayVoice ("JumpStartVO");
			sound.Play ("Jump");
			(target as FireFunnelPot).Activate ();
			EndTargeting ();
		} else if (stunTimer <= 0f && target) {
			stunTimer = stunCooldown;
			InactiveInit ("animTrigger?", "BittQuick", "endTargeting?", false);
		}

		// Try just forcing the ability cooldown to always be started, to avoid unexpectedly snappity actions.
		canAbility = false;
	}

	/// <summary>
	/// Animation event that stuns the current target and draws lightning from the left hand to it.
	/// </summary>
	[UsedImplicitly]
	private void FireFlashCallback ()
	{
		if (target) {
			SendStun (target.transform);
			TwineRenderer.Play ("Lightning", locators.lHand.position, target.head.pos);
			SparklerManager.Emit ("HitFlash", target.head.pos);
		}
	}
	#endregion

	#region Inactive State
	/// <summary>
	/// Short hit reaction. It turns toward the hit through the targetRot parameter, stays
	/// invulnerable, and returns to standing after 1 s via FlinchEnd. The Invoke must follow
	/// InactiveInit, which cancels every pending Invoke.
	/// </summary>
	public void FlinchInit (Vector3 dir)
	{
		if (debugThis) {
			Debug.Log ("Player FlinchInit");
		}
		
		anim.speed = 1f;
		forwardBoost = 0f;
		vel = Vector3.zero;
		
		rootMotion = true;
		faceMoveDirection = vulnerable = false;
		
		SetFace ("Pain", 3f);
		PlayVoice ("HurtInjuryVO");
		anim.ResetTrigger("Attack");
		anim.SetFloat ("targetRot", AngleSignedDeg (fwd, dir, Vector3.up));
		InactiveInit ("animTrigger?", "Flinch", "endTargeting?", false);
		Invoke ("FlinchEnd", 1f);
	}

	/// <summary>
	/// Skipped if something else has already changed the state within that second.
	/// </summary>
	[UsedImplicitly]
	private void FlinchEnd ()
	{
		if (state != States.inactive) {
			return;
		}

		StandInit ();
	}
	#endregion

	#region Balancing State
	/// <summary>
	/// Entered from a balance zone trigger while grounded and empty-handed.
	/// </summary>
	private void BalanceInit ()
	{
		state = States.balancing;
		
		anim.SetTrigger ("Balancing");
		anim.ResetTrigger("Default");
	}

	private void BalanceUpdate ()
	{
		vel.x = inputVel.x * balanceSpeed;
		vel.z = inputVel.y * balanceSpeed;
		
		if (canJump && WardenBehaviour.rewired.GetButtonDown("Jump")) {
			JumpInit();
			return;
		}

		if (!isTargeting && WardenBehaviour.rewired.GetButtonDown("Target")) {
			StartTargeting();
		}

		if (isGrounded && !WardenBehaviour.rewired.GetButton("Jump")) {
			canJump = true;
		}
	}

	/// <summary>
	/// Called on leaving the zone; the state changes only if the player is still balancing.
	/// </summary>
	private void BalanceEnd ()
	{
		if (state == States.balancing) {
			StandInit();
		}
		anim.ResetTrigger ("Balancing");
	}
	#endregion

	#region Climbing State
	/// <summary>
	/// Freezes motion and gravity, faces the zone's forward, puts the weapon away and the torch on
	/// the back, then snaps to the zone. A ledge moves the player so hand height (1.6 m above the
	/// feet) equals the ledge: at y 3 under a ledge at y 5, the player moves to 3.4. A ladder snaps
	/// to the rung band below: 2.0 m above the ladder base gives floor 2 and a height of base +
	/// 1.875, pulled back by the capsule radius.
	/// </summary>
	private void ClimbInit ()
	{
		vel = Vector3.zero;
		climbTimer = 0f;
		useGravity = faceMoveDirection = alignMoveToCam = isGrounded = canJump = false;
		
		state = States.climbing;

		// Relies on climbObject, which CheckGrab sets just before each ClimbInit call.
		transform.forward = climbObject.forward;

		SheatheActiveWeapon(true);
		TorchToBack();

		anim.SetFloat("ZScale", 0f);
		anim.SetFloat("XScale", 0f);
		anim.SetTrigger("Climbing");
		anim.ResetTrigger("Default");
		anim.ResetTrigger("Jump");

		switch (climbType) {
		case ClimbType.climb:
			canHoist = true;
			break;
		case ClimbType.ledge:
			canHoist = false;
			Teleport (pos + Vector3.up * (climbObject.position.y - (pos.y + 1.6f)));
			break;
		case ClimbType.ladder:
			canHoist = true;

			Vector3 ladderPos = climbObject.position;

			int ladderFloor = (int)((pos.y - climbObject.position.y) / 0.75f);
			ladderPos.y += 0.75f * ladderFloor + 0.375f;
			ladderPos += -climbObject.forward * cc.radius;
			
			Teleport (ladderPos);
			break;
		}
	}

	/// <summary>
	/// On a ledge, hoisting needs the stick to rest near neutral first and then be pushed above 0.9
	/// forward, so holding forward while grabbing does not hoist at once. Elsewhere the player
	/// hoists when the probe one step above finds no zone, and reaching the ground ends the climb.
	/// Zones tagged NoHoist never hoist.
	/// </summary>
	private void ClimbUpdate ()
	{
		if (climbType == ClimbType.ledge) {
			if (climbObject.tag != "Zones/NoHoist" && Mathf.Abs (inputVel.magnitude) < 0.1f) {
				canHoist = true;
			} else if (canHoist && inputVel.y > 0.9f) {
				Hoist ();
				return;
			}
		} else {
			if (climbObject.tag != "Zones/NoHoist" && canHoist && !CheckGrab(vel.y * Time.deltaTime, 0f)) {
				Hoist ();
				return;
			}
			
			if (cc.isGrounded) {
				ClimbEnd ();
				return;
			}
		}

		if (climbType != ClimbType.ledge) {
			// Movement along each axis stops whenever the probe one step ahead in that direction
			// leaves the zone.
			vel.y = CKExtensionMethods.Step (vel.y, inputVel.y * climbSpeed, 3f);

			if (!CheckGrab(vel.y * Time.deltaTime, 0f)) {
				vel.y = 0f;
			}

			anim.SetFloat ("ZScale", vel.y / climbSpeed, 0.1f, Time.deltaTime);
		}
		
		if (climbType != ClimbType.ladder) {
			vel.x = CKExtensionMethods.Step (vel.x, inputVel.x * climbSpeed, 3f);
			
			// The sideways probe looks 0.6 m ahead in the direction of travel.
			float sideToSide = Mathf.Sign (vel.x) * 0.6f;
			if (!CheckGrab(0f, sideToSide)) {
				vel.x = 0f;
			}
			
			anim.SetFloat ("XScale", vel.x / climbSpeed, 0.1f, Time.deltaTime);
		}

		// Jump leaves the climb; ClimbEnd turns it into a jump, or into a drop when the stick is
		// held down.
		if (canJump && WardenBehaviour.rewired.GetButtonDown("Jump")) {
			ClimbEnd ();
		} else if (!WardenBehaviour.rewired.GetButton("Jump")) {
			canJump = true;
		}
	}

	/// <summary>
	/// Hands control to the hoist animation, with root motion supplying the movement.
	/// </summary>
	private void Hoist ()
	{
		vel = Vector3.zero;
		rootMotion = true;
		canHoist = false;

		InactiveInit ("animTrigger?", "Hoist");
		PlayVoice ("HoistVO");
		if (torch && torch.lit) {
			TorchToHand ();
		}
	}

	/// <summary>
	/// Blocks regrabbing for 0.6 s, redraws the active weapon, then starts a jump, or a fall when
	/// the stick is pulled back. StandInit runs first so that the jump replaces the standing state.
	/// </summary>
	private void ClimbEnd ()
	{
		vel = Vector3.zero;
		faceMoveDirection = alignMoveToCam = true;
		climbTimer = climbDelay;
		rootMotion = canHoist = false;

		anim.SetFloat("ZScale", 0f);
		anim.SetFloat("XScale", 0f);
		anim.ResetTrigger ("Climbing");

		instance.EquipActiveWeapon();
		
		StandInit ();
		JumpInit (inputVel.y < 0f);
		if (torch && torch.lit) {
			TorchToHand ();
		}
	}
	#endregion

	#region Flyback State
	/// <summary>
	/// Knocks the player back (or forward) away from the given direction.
	/// </summary>
	/// <param name="dir"></param>
	public void FlybackInit (Vector3 dir)
	{
		StartCoroutine (Flyback (dir));
	}

	[UsedImplicitly]
	private void FlybackEnd ()
	{
	}

	/// <summary>
	/// Knocks the player along the flattened hit direction. When dir points against the facing, the
	/// player turns to face -dir and moves backward; otherwise it faces dir and moves forward.
	/// Either way the motion is along dir, at 14 units/s with 5 upward. After landing it
	/// decelerates at 60 units/s², stopping in about 0.25 s and never taking more than 1 s.
	/// </summary>
	private IEnumerator Flyback (Vector3 dir)
	{
		flyingBack = true;
		
		if (debugThis) {
			Debug.Log (name + ".Flyback coroutine");
		}
		
		// Ignored while dead, invulnerable or already flying back; flyingBack is still cleared.
		if (isDead || !vulnerable || state == States.flyback) {
			flyingBack = false;
			yield break;
		}

		state = States.flyback;
		useGravity = true;
		faceMoveDirection = alignMoveToCam = false;

		DisableWeapon ();
		SetFace ("Shocked", 99f);
		PlayVoice ("HurtKnockbackVO");

		if (Vector3.Angle (dir, fwd) > 90f) {
			anim.SetTrigger ("Flyback");
			if (Flatten (dir) != Vector3.zero) {
				transform.forward = Flatten (-dir);
			}
			vel = new Vector3 (0f, 5f, -14f);
		} else {
			anim.SetTrigger ("Flyforward");
			if (Flatten (dir) != Vector3.zero) {
				transform.forward = Flatten (dir);
			}
			vel = new Vector3 (0f, 5f, 14f);
		}

		// One frame passes first, so the upward launch leaves the ground before grounding is
		// checked.
		yield return null;

		while (!cc.isGrounded) {
			yield return null;
		}

		SetFace ("Pain", 2f);

		float t = 0f;
		while (vel.sqrMagnitude > 0.1f && t < 1f) {
			vel = Vector3.MoveTowards (vel, Vector3.zero, Time.deltaTime * 60f);
			if (vel.sqrMagnitude > 1f) {
				SparklerManager.Emit ("DustPuff", pos, 5);
			}

			t += Time.deltaTime;
			yield return null;
		}

		vel = Vector3.zero;
		vulnerable = debugVulnerability;
		faceMoveDirection = alignMoveToCam = true;
		StandInit ();
		flyingBack = false;
	}
	#endregion

	#region General
	/// <summary>
	/// Parks the player in the inactive state for animations, cutscenes and transitions. Arguments
	/// come in key and value pairs. Unknown keys, a trailing key without a value, and non-bool
	/// values for the flag keys are ignored. By default it resets time scale, ends the lock, zeroes
	/// horizontal speed and drops any holdable. For example, ("animTrigger?", "Flinch",
	/// "endTargeting?", false) sets that trigger and keeps the lock. "idleTime?" schedules
	/// StandInit after that many seconds, or nothing if negative.
	/// </summary>
	public void InactiveInit (params object[] args)
	{
		if (state == States.attacking) {
			AttackEnd ();
		}

		// Coming out of a dodge, the Default trigger is set to leave the dodge animation;
		// otherwise any pending Default trigger is cleared.
		if (state == States.dodging) {
			anim.SetTrigger ("Default");
		} else {
			anim.ResetTrigger ("Default");
		}

		anim.SetBool ("Crawling", false);
		anim.ResetTrigger ("Crouch");

		state = States.inactive;
		// Every pending Invoke on this component is cancelled, including earlier StandInit and
		// FlinchEnd calls, so callers must schedule theirs afterwards.
		CancelInvoke ();

		bool resetTimescale = true;
		bool endTargeting = true;
		bool resetSpeeds = true;
		bool dropHoldable = true;

		for (int i = 0; i < args.Length - 1; i += 2) {
			object argContent = args[i + 1];
			bool argBool = argContent is bool;

			switch (args[i] as string) {
			case "resetTimescale?":
				if (argBool) {
					resetTimescale = (bool)argContent;
				}
				break;
			case "animTrigger?":
				// The animation keys expect string values, and an empty string skips the
				// animation.
				if ((string)argContent != string.Empty) {
					anim.SetTrigger ((string)argContent);
				}
				break;
			case "animState?":
				if ((string)argContent != string.Empty) {
					anim.Play ((string)argContent);
				}
				break;
			case "animCrossfade?":
				if ((string)argContent != string.Empty) {
					anim.CrossFade ((string)argContent, 0.1f);
				}
				break;
			case "idleTime?":
				if (System.Convert.ToSingle (argContent) >= 0) {
					Invoke ("StandInit", System.Convert.ToSingle (argContent));
				}
				break;
			case "gravity?":
				if (argBool) {
					useGravity = (bool)argContent;
				}
				break;
			case "rootMotion?":
				if (argBool) {
					rootMotion = (bool)argContent;
				}
				break;
			case "endTargeting?":
				if (argBool) {
					endTargeting = (bool)argContent;
				}
				break;
			case "resetSpeeds?":
				if (argBool) {
					resetSpeeds = (bool)argContent;
				}
				break;
			case "dropHoldable?":
				if (argBool) {
					dropHoldable = (bool)argContent;
				}
				break;
			}
		}

		if (resetTimescale) {
			ResetTimescale ();
		}

		if (isTargeting && endTargeting) {
			EndTargeting ();
		}

		if (resetSpeeds) {
			forwardBoost = vel.x = vel.z = 0f;
		}

		if (dropHoldable) {
			DropHoldableCallback();
		}
	}
	#endregion

	#region Collision
	/// <summary>
	/// The ground normal is taken only from contacts within 0.5 m above the feet during a downward
	/// collision, so wall hits do not count as ground.
	/// </summary>
	private void OnControllerColliderHit (ControllerColliderHit other)
	{
		if (other.point.y < pos.y + 0.5f && (cc.collisionFlags & CollisionFlags.Below) == CollisionFlags.Below) {
			groundNormal = other.normal;
		}

		// Sliding or flying into a breakable deals 5 damage, directed from the contact toward the
		// object's centre.
		if (state == States.dodging || state == States.flyback) {
			if (other.gameObject.tag == "Entities/Breakable") {
				SendHurt (other.transform, 5, DamageTypes.none, other.transform.position - other.point, false);
			}
		}

		if (other.transform.tag == "Entities/BobbingPlatform") {
			other.gameObject.GetComponent<BobbingPlatform>().PlayerHit();
		}

		if (other.transform.tag == "Zones/HurtZone") {
			other.gameObject.GetComponent<HurtZone>().Collide(col);
		}
	}

	/// <summary>
	/// Runs for every overlapping trigger on every physics step. Tags select weapon pickups,
	/// balance, checkpoint, use and holdable zones; layers select water and collectables.
	/// </summary>
	private void OnTriggerStay (Collider other)
	{
		switch (other.gameObject.tag) {
		case "Entities/Weapon":
			if (other.gameObject.layer == (int)WardenLayers.Collectible) {
				weaponPickup = other.gameObject.GetComponent<NewWeapon>();
			}
			break;
		case "Zones/BalanceZone":
			if (state != States.balancing && !isCarryingHoldable && cc.isGrounded) {
				BalanceInit();
			}
			break;
		case "Zones/Checkpoint":
			// Checkpoints are ignored during the first second after a level load.
			if (Time.timeSinceLevelLoad > 1f) {
				SetCheckpoint (other.transform);
			}
			break;
		case "Zones/GenericUse":
			if (state != States.inactive) {
				// Use zones that require a torch are ignored unless a lit torch is carried.
				if (other.GetComponent<GenericUseTrigger>().requireTorch) {
					if (!torch || !torch.lit) {
						return;
					}
				}

				genericUseObject = other.GetComponent<GenericUseTrigger>();
				if (genericUseObject.showMotes) {
					MoteDisplay.show = true;
				}
			}
			break;
		case "Entities/Holdable":
			// A carried holdable is not replaced by another one nearby.
			if (!isCarryingHoldable) {
				currentHoldable = other.GetComponent<Holdable>();
			}
			break;
		}

		isInWater = false;
		switch (other.gameObject.layer) {
		case 4: // Water
			isInWater = true;
			break;
		case 8: // Collectable
			Collectable coll = other.transform.GetComponent<Collectable> ();
			if (coll) {
				coll.Collect ();
			}
			break;
		}
	}
	
	/// <summary>
	/// A remembered object is cleared only if it is the one being left, so leaving an unrelated
	/// trigger with the same tag keeps the current one.
	/// </summary>
	private void OnTriggerExit (Collider other)
	{
		switch (other.gameObject.tag) {
		case "Entities/Weapon":
			if (weaponPickup && weaponPickup.gameObject == other.gameObject) {
				weaponPickup = null;
			}
			break;
		case "Zones/BalanceZone":
			BalanceEnd ();
			break;
		case "Zones/GenericUse":
			if (genericUseObject && genericUseObject.showMotes) {
				MoteDisplay.show = false;
			}
			if (genericUseObject && genericUseObject.gameObject == other.gameObject) {
				genericUseObject = null;
			}
			break;
		case "Entities/Holdable":
			if (!isCarryingHoldable && currentHoldable && currentHoldable.gameObject == other.gameObject) {
				currentHoldable = null;
			}
			break;
		}
		
		switch (other.gameObject.layer) {
		case 4: //Water
			isInWater = false;
			break;
		}
	}
	#endregion

	#region Conditionals
	private bool canPickupWeapon { get { return weaponPickup; } }
	private bool canPickupHoldable { get { return currentHoldable && !isCarryingHoldable; } }
	private bool canGenericUse { get { return genericUseObject; } }
	private bool canClimb { get { return climbTimer <= 0f; } }

	/// <summary>
	/// Setting it true restarts the 0.3 s grace period; setting it false ends the period at once.
	/// </summary>
	private bool isGrounded
	{
		get { return groundedTimer > 0f; }
		set { groundedTimer = value ? groundedDelay : 0f; }
	}

	/// <summary>
	/// Called to see if the player should grab the ledge. Returns false if not.
	/// </summary>
	private bool CheckGrab (float upOffset = 0, float sideOffset = 0)
	{
		// Probes a 0.2 m sphere at hand height, 1.6 m up and 0.5 m ahead, shifted by upOffset and
		// sideOffset, against the ledge, climb and ladder trigger layers. The first matching
		// collider decides the climb type. climbType and climbObject are overwritten as a side
		// effect, even when the call only tests whether movement stays inside a zone.
		int ledgeMask = LayerMask.GetMask ("Zones/LedgeZone", "Zones/ClimbZone", "Zones/LadderZone");

		Collider[] cols = Physics.OverlapSphere (
			pos + right * sideOffset +
			up * (1.6f + upOffset) + fwd * 0.5f,
			0.2f, ledgeMask, QueryTriggerInteraction.Collide);

		foreach (Collider col in cols) {
			switch (col.gameObject.layer) {
			case 17: // LedgeZone
				climbType = ClimbType.ledge;
				climbObject = col.transform;
				return true;
			case 18: // ClimbZone
				climbType = ClimbType.climb;
				climbObject = col.transform;
				return true;
			case 25: // LadderZone
				climbType = ClimbType.ladder;
				climbObject = col.transform;
				return true;
			}
		}
		return false;
	}
	#endregion

	#region Checkpoint Handling
	/// <summary>
	/// Static, so the checkpoint survives warden replacement and scene reloads; the ambient light
	/// and fog colours are captured at the moment of saving.
	/// </summary>
	private static void SetCheckpoint (Transform cp)
	{
		checkpointPos = cp.position;
		checkpointRot = cp.rotation;
		checkpointLightState = AmbientLightController.lightColour;
		checkpointFogState = AmbientLightController.fogColour;
	}

	/// <summary>
	/// Moves to the checkpoint and puts back the light and fog colours saved with it.
	/// </summary>
	private void RestoreCheckpoint ()
	{
		Teleport(checkpointPos, checkpointRot);
		AmbientLightController.lightColour = checkpointLightState;
		AmbientLightController.fogColour = checkpointFogState;
	}
	#endregion
	
	#region Physics Updates
	private void UpdateInput ()
	{
		inputVel.x = WardenBehaviour.rewired.GetAxis ("MoveX");
		inputVel.y = WardenBehaviour.rewired.GetAxis ("MoveY");

		// Diagonals are clamped so full-tilt input never exceeds length 1; (1, 1) becomes about
		// (0.71, 0.71).
		inputVel = Vector2.ClampMagnitude(inputVel, 1f);
	}
	
	/// <summary>
	/// Turns vel into this frame's displacement, then adds boost, slope sliding and root motion
	/// before moving the controller.
	/// </summary>
	private void UpdateMovement ()
	{
		if (alignMoveToCam) {
			// Camera-relative for normal control; player-relative for dodges, climbs and flybacks.
			finalVel = CamRig.GetRigOrientation () * vel * Time.deltaTime;
		} else {
			finalVel = rot * vel * Time.deltaTime;
		}

		// Turning is limited to 15 radians per second. While locked on and not facing motion, the
		// standing, attacking, jumping and dodging states snap to face a target more than 1 m
		// away.
		if (faceMoveDirection && rawSpeed > 0f) {
			fwd = Vector3.RotateTowards (fwd, Flatten (finalVel), 15f * Time.deltaTime, Time.deltaTime);
		} else if (isTargeting && target && target != this && DistanceToTarget () > 1f) {
			if (state == States.standing || state == States.attacking || state == States.jumping || state == States.dodging) {
				fwd = Flatten (target.pos - pos);
			}
		}

		// Boost along the facing direction, plus any slope sliding.
		finalVel += fwd * forwardBoost * Time.deltaTime;
		finalVel += slopeVel * Time.deltaTime;
		
		// Additional bool-based amount governed by context.
		if (rootMotion) {
			// rootVel is already a per-frame delta, so it is not scaled by deltaTime.
			finalVel += rootVel;
		}
		
		// Controller component movement.
		if (cc.enabled) {
			cc.Move (finalVel * Time.timeScale);
		}

		// Fall off the stage death.
		if (!isDead) {
			// Below y -150 the player voids out back to the checkpoint; VoidOut ignores repeated
			// calls.
			if (pos.y < -150f) {
				VoidOut ("DeathFall");
			}
		}

		// Counts down the delay before another climb is allowed.
		climbTimer -= Time.deltaTime;

		// Noise rises instantly to a higher level and decays with a lerp rate of 5 per second, so
		// jump and landing floors fade instead of dropping at once.
		if (state != States.inactive) {
			if (finalVel.magnitude * 20f > noiseLevel) {
				noiseLevel = finalVel.magnitude * 20f;
			} else {
				noiseLevel = Mathf.Lerp (noiseLevel, finalVel.magnitude * 20f, Time.deltaTime * 5f);
			}
		} else {
			noiseLevel = 0f;
		}
	}

	/// <summary>
	/// Refreshes grounding, applies gravity and slope sliding, and starts a fall when the ground
	/// disappears while standing.
	/// </summary>
	private void UpdateGravity ()
	{
		if (!useGravity) { return; }

		if ((cc.collisionFlags & CollisionFlags.Below) == CollisionFlags.Below) {
			// The player is On the ground is presumed true and refreshed.
			// This must be placed above the groundeTimer countdown, as that needs to still be processed after leaving the ground.
			isGrounded = true;

			// Everything below hacks the player onto the ground to prevent juttering on running on varied surfaces.
			if (vel.y < 0f) {
				// Downward speed is zeroed on contact; gravity below then adds back one frame's
				// worth, -22 × dt.
				vel.y = 0f;
			}
		}

		// The check comes before the add, so speed can pass -50 by one frame's step; at 60 fps,
		// -49.8 becomes about -50.17.
		if (vel.y > terminalVelocity) {
			vel.y += gravity * Time.deltaTime;
		}

		// Function to slide objects that don't match the slope angle limit.
		if (Vector3.Angle (groundNormal, transform.up) > cc.slopeLimit) {
			// The slope slide gains 10 units/s² along the surface's horizontal outward direction
			// and downward, capped at 10. On walkable ground it steps back to zero at (speed + 20)
			// per second.
			slopeVel += new Vector3 (groundNormal.x, -groundNormal.y.Abs (), groundNormal.z) * Time.deltaTime * 10f;
			slopeVel = Vector3.ClampMagnitude (slopeVel, 10f);
		} else if (slopeVel.magnitude > 0f) {
			slopeVel = slopeVel.Step (Vector3.zero, Time.deltaTime * (slopeVel.magnitude + 20f));
		}

		// Count down the grounded grace period.
		groundedTimer -= Time.deltaTime;

		// Walking off an edge starts a fall once the grounded grace has expired, at least 1 s
		// after level load, with no ground within 1 m below.
		if (!isGrounded && Time.timeSinceLevelLoad > 1f && state == States.standing && !Physics.Raycast (pos, Vector3.down, 1f)) {
			JumpInit (true);
		}

		anim.SetBool ("Grounded", cc.isGrounded);
	}
	#endregion
	#region Animations
	private void UpdateAnimation ()
	{
		// deltaRot compares the previous frame's facing with the actual velocity, offset by 180.
		float deltaAngleY = AngleSignedDeg (previousFwd, cc.velocity, Vector3.up) + 180f;
		anim.SetFloatAngle ("deltaRot", deltaAngleY, 0.2f);

		// Attacking feeds zero speed, climbing feeds full 3D speed, and every other state feeds
		// horizontal speed.
		switch (state) {
		case States.attacking:
			anim.SetFloat ("Speed", 0f, 0.01f, Time.deltaTime);
			break;
		case States.climbing:
			anim.SetFloat ("Speed", cc.velocity.magnitude, 0.01f, Time.deltaTime);
			break;
		default:
			anim.SetFloat ("Speed", Flatten (cc.velocity).magnitude, 0.1f, Time.deltaTime);
			break;
		}

		previousFwd = fwd;

		// Face animations
		faceTimer -= Time.deltaTime;
		faceAnim.SetFloat ("EmoteTime", faceTimer);
	}

	// Animating!
	private void OnAnimatorMove ()
	{
		// Only register root motion when rootMotion is true. Thus, both methods are synchronised.
		rootVel = rootMotion ? anim.deltaPosition : Vector3.zero;
	}

	/// <summary>
	/// Moves a head target toward the chosen point of interest, or toward a point 1 m ahead at 1.65
	/// m height. It moves at a speed proportional to the remaining distance, so it eases in. Look
	/// weight ramps to 0.5, or back to 0, at 1 per second. Interest tracking and iris aim apply
	/// only while idleTimer is positive; after that the eyes wander between random points.
	/// </summary>
	private void OnAnimatorIK ()
	{
		if (headIKtracker != null) {
			// Move the look target to the priority target's position or in front of the player.
			if (lookTarget != null && idleTimer > 0f) {
				headIKtracker.position =
				Vector3.MoveTowards (headIKtracker.position, lookTarget.pos, Time.deltaTime * Vector3.Distance (headIKtracker.position, lookTarget.pos) * 2f);
				headLookWeight = Mathf.MoveTowards (headLookWeight, 0.5f, Time.deltaTime);
			} else {
				headIKtracker.position =
					Vector3.MoveTowards (headIKtracker.position, pos + fwd + transform.up * 1.65f, Time.deltaTime *
				Vector3.Distance (headIKtracker.position, pos + fwd + transform.up * 1.65f) * 2f);
				// Go back to looking forward if the targeted look target is taken away.
				headLookWeight = Mathf.MoveTowards (headLookWeight, 0f, Time.deltaTime);
			}
			
			anim.SetLookAtPosition (headIKtracker.position);
			anim.SetLookAtWeight (headLookWeight);
			
			// Pick the look target with the highest priority in range, preferring
			// the closest one on ties. Null entries in the list are skipped.
			if (lookTargets.Count > 0) {
				float minDist = float.MaxValue;
				foreach (PointOfInterest poi in lookTargets) {
					if (poi == null) {
						continue;
					}
					
					float dist = Vector3.Distance (pos, poi.pos);
					if (dist < poi.maxDist) {
						if (lookTarget == null) {
							lookTarget = poi;
						} else if (lookTarget != null && lookTarget.priority < poi.priority) {
							lookTarget = poi;
						} else if (lookTarget != null && lookTarget.priority == poi.priority) {
							if (dist < minDist) {
								lookTarget = poi;
							}
						}
						
						// When changing the target, update the the distance-tracker to the
						// current focused position. This way, you will prioritise the most
						// relevant looks, and avoid spinning back in forth in a tie-situation.
						if (lookTarget != null) {
							minDist = Vector3.Distance (pos, lookTarget.pos);
						}
					}
				}
			}
			
			// With a 10 m range, the target is dropped beyond 11 m, and the selection loop above
			// picks again on the next frame.
			if (lookTarget != null) {
				// Here if we exceed the look bounds, OR the target has been removed from
				// the pool of locked-on points of interest, null the target.
				if (Vector3.Distance (pos, lookTarget.pos) > lookTarget.maxDist * 1.1f || !lookTargets.Contains
				(lookTarget)) {
					lookTarget = null;
				}
			}
			
			// Head look
			if (idleTimer > 0f) {
				// Left/Right
				Vector3 irisHorz = Vector3.Cross (transform.forward, Flatten (headIKtracker.position - pos));
				// Horizontal iris offset is the cross product of facing and the direction to the
				// tracker, divided by 6; the vertical offset is the tracker's height relative to
				// 1.65 m, divided by 3.
				faceAnim.SetFloat ("IrisHorz", irisHorz.y / 6f);
				
				// Up/Down
				float irisVert = pos.y + 1.65f - headIKtracker.position.y;
				faceAnim.SetFloat ("IrisVert", -irisVert / 3f);
			} else {
				// Idle looks, fills in gaps during hierarchical states.
				if (Vector2.Distance (idleEyeTarget, idleEyePos) < 0.005f) {
					// A new random eye target within ±0.9 is chosen once the eyes come within
					// 0.005 of the current one.
					idleEyeTarget = new Vector2 (Random.Range (-0.9f, 0.9f), Random.Range (-0.9f, 0.9f));
				} else {
					idleEyePos = Vector2.Lerp (idleEyePos, idleEyeTarget, Time.deltaTime * 2f);
				}
				
				faceAnim.SetFloat ("IrisHorz", idleEyePos.x);
				faceAnim.SetFloat ("IrisVert", idleEyePos.y);
			}
		}
	}
	#endregion
	#region Coroutines
	/// <summary>
	/// Every 0.2 s, sums threat from living, targetable enemies within 18 m. Each enemy hunting
	/// this player adds 10 × its multiplier, each hunting something else adds 5 ×, and an otherwise
	/// idle enemy that the player has locked onto adds 1 ×. One enemy with multiplier 1 chasing the
	/// player plus one with multiplier 2 chasing another target give 20. Ends immediately if no
	/// music handler exists.
	/// </summary>
	private IEnumerator RunCombatMusic ()
	{
		if (JukeboxCombatMusicHandler.instance == null) {
			yield break;
		}

		while (true) {
			threatLevel = 0f;
			
			foreach (EnemyScript enemy in EnemyScript.enemies) {
				if (!enemy.isDead && enemy.targetable && Vector3.Distance (pos, enemy.pos) < maxTargetDist) {
					if (enemy.target == instance) {
						threatLevel += 10f * enemy.stats.threatMultiplier;
					} else if (enemy.target != null) {
						threatLevel += 5f * enemy.stats.threatMultiplier;
					} else if (isTargeting && target == enemy) {
						threatLevel += 1f * enemy.stats.threatMultiplier;
					}
				}
			}
			
			JukeboxCombatMusicHandler.instance.SetThreatLevel (threatLevel);
			yield return new WaitForSeconds (0.2f);
		}
	}

	/// <summary>
	/// Per-frame loop that fades idle animation layers in after 5 s of standing still, picking the
	/// layer by what the hands hold.
	/// </summary>
	private IEnumerator RunIdleBehaviours ()
	{
		int layerFull =			anim.GetLayerIndex ("Idles");
		int layerNoLeft =		anim.GetLayerIndex ("IdlesNoLeftArm");
		int layerNoRight =		anim.GetLayerIndex ("IdlesNoRightArm");
		int layerNoArms =		anim.GetLayerIndex ("IdlesNoArms");
		int layerSpear =		anim.GetLayerIndex ("IdlesSpear-2H");
		int layerHammer =		anim.GetLayerIndex ("IdlesHammer-2H");

		// Ends when the player dies; Respawn starts it again.
		while (!isDead) {
			// Count down the idle timer only while she's at rest.
			if (state == States.standing) {
				AnimatorStateInfo stateInfo = anim.GetCurrentAnimatorStateInfo (0);
				// The idle countdown from 5 s runs only in the default locomotion state with no
				// requested movement.
				if (stateInfo.IsName ("Default(MegaBlendTree)") && rawSpeed <= 0f) {
					idleTimer -= Time.deltaTime;
				} else {
					idleTimer = 5f;
				}
			} else {
				idleTimer = 5f;
			}
			
			int activeLayer;
			
			// Layer choice by hands: a two-handed weapon's style, weapon plus lit torch, weapon
			// only, torch only, or nothing.
			if (activeWeapon && weaponDrawn && activeWeapon.twoHanded) {
				switch (activeWeapon.style) {
				case NewWeapon.Styles.Hammer:
					activeLayer = layerHammer;
					break;
				default:
					activeLayer = layerSpear;
					break;
				}
			} else if (activeWeapon && weaponDrawn && torch && torch.lit) {
				activeLayer = layerNoArms;
			} else if (activeWeapon && weaponDrawn) {
				activeLayer = layerNoRight;
			} else if (torch && torch.lit) {
				activeLayer = layerNoLeft;
			} else {
				activeLayer = layerFull;
			}
			
			// Weights step toward their target at rate 2; leaving idle fades every idle layer out.
			if (idleTimer <= 0f) {
				anim.SetBool ("CanIdle", true);
				
				anim.StepLayerWeight (activeLayer, 1f, 2f);
			} else {
				anim.SetBool ("CanIdle", false);
				
				anim.StepLayerWeight (layerNoArms, 0f, 2f);
				anim.StepLayerWeight (layerNoRight, 0f, 2f);
				anim.StepLayerWeight (layerNoLeft, 0f, 2f);
				anim.StepLayerWeight (layerFull, 0f, 2f);
				anim.StepLayerWeight (layerHammer, 0f, 2f);
				anim.StepLayerWeight (layerSpear, 0f, 2f);
			}
			
			yield return null;
		}
	}
	#endregion
	#region User Interfaces
	/// <summary>
	/// Labels and lights the four face buttons for the current context, shows the use icon at
	/// whatever Use would act on, and fills the three weapon slots.
	/// </summary>
	private void UpdateGUI ()
	{
		// Button indicators
		xButtonLit = true;

		// This needs to be a priority button accept, as must the next few depending on context.
		if (isCarryingHoldable) {
			// Throw
			WardenBehaviour.uGUI.faceButtons.x.text = "Throw".Localize ();
			xButtonLit = true;
		} else if ((state == States.standing || state == States.jumping) && inventory.Count > 0 && activeWeapon != null && weaponDrawn) {
			// Attack
			WardenBehaviour.uGUI.faceButtons.x.text = "Attack".Localize ();
		} else {
			WardenBehaviour.uGUI.faceButtons.x.text = string.Empty;
			xButtonLit = false;
		}

		aButtonLit = true;
		if (state == States.standing && !isCarryingHoldable && !jumpDisabled) {
			WardenBehaviour.uGUI.faceButtons.a.text = "Jump".Localize ();
		} else if (state == States.balancing && isGrounded) {
			WardenBehaviour.uGUI.faceButtons.a.text = "Jump".Localize ();
		} else if (state == States.climbing) {
			WardenBehaviour.uGUI.faceButtons.a.text = inputVel.y < 0f ? "Drop".Localize () : "Jump".Localize ();
		} else {
			WardenBehaviour.uGUI.faceButtons.a.text = string.Empty;
			aButtonLit = false;
		}

		bButtonLit = true;
		// In first person the B button reads Back. Otherwise it follows the same speed thresholds
		// as StandUpdate: Dodge above 0.5 while locked on, Slide above 4, Crouch below that.
		if (CamRig.instance.state == CamRig.States.firstperson) {
			WardenBehaviour.uGUI.faceButtons.b.text = "Back".Localize ();
		} else if (canDodge && state == States.standing && !isCarryingHoldable) {
			if (isTargeting && cc.velocity.magnitude > 0.5f) {
				WardenBehaviour.uGUI.faceButtons.b.text = "Dodge".Localize ();
			} else if (isTargeting && cc.velocity.magnitude <= 0.5f) {
				WardenBehaviour.uGUI.faceButtons.b.text = string.Empty;
				bButtonLit = false;
			} else if (!isTargeting) {
				WardenBehaviour.uGUI.faceButtons.b.text = cc.velocity.magnitude > 4f ? "Slide".Localize () : "Crouch".Localize ();
			}
		} else {
			WardenBehaviour.uGUI.faceButtons.b.text = string.Empty;
			bButtonLit = false;
		}

		// Pickup/Drop is a lowest priortity, since everything else depends on
		// whether it is present on the tested frame.
		yButtonLit = true;
		if (canPickupWeapon || canPickupHoldable) {
			WardenBehaviour.uGUI.faceButtons.y.text = "Pickup".Localize ();
		} else if (isCarryingHoldable) {
			WardenBehaviour.uGUI.faceButtons.y.text = "Drop".Localize ();
		} else if (canGenericUse) {
			if (genericUseObject.buttonPhraseAsset) {
				WardenBehaviour.uGUI.faceButtons.y.text = LoadLocalizedString.Load (genericUseObject.buttonPhraseAsset);
			} else {
				WardenBehaviour.uGUI.faceButtons.y.text = genericUseObject.guiButtonPhrase.Localize ();
			}
		} else {
			WardenBehaviour.uGUI.faceButtons.y.text = string.Empty;
			yButtonLit = false;
		}
		
		WardenBehaviour.uGUI.faceButtons.x.lit = xButtonLit;
		WardenBehaviour.uGUI.faceButtons.a.lit = aButtonLit;
		WardenBehaviour.uGUI.faceButtons.b.lit = bButtonLit;
		WardenBehaviour.uGUI.faceButtons.y.lit = yButtonLit;
		
		if (state != States.inactive) {
			if (canPickupWeapon) {
				SparklerManager.Emit ("UseIcon", weaponPickup.transform.position);
			} else if (canPickupHoldable) {
				SparklerManager.Emit ("UseIcon", currentHoldable.transform.position);
			} else if (canGenericUse) {
				// The use icon sits halfway between the zone and the player's head.
				SparklerManager.Emit ("UseIcon", (genericUseObject.pos + head.pos) / 2f);
			} else {
				SparklerManager.Stop ("UseIcon");
			}
		} else {
			SparklerManager.Stop ("UseIcon");
		}
		
		// Weapon icons
		for (int i = 0; i < 3; i++) {
			UGUIManager.WeaponsPanel.DPadIcon dPadIconSet = WardenBehaviour.uGUI.weapons.itemIcons [i];
			if (inventory.Count > i && inventory [i]) {
				dPadIconSet.icon.sprite = inventory [i].icon;
				dPadIconSet.icon.color = Color.white;
				
				if (inventory [i] == activeWeapon && weaponDrawn) {
					dPadIconSet.anim.SetBool ("Magnify", true);
				} else {
					dPadIconSet.anim.SetBool ("Magnify", false);
				}
				
				// Wear tints the slot from clear to red in proportion to wearFraction, and the
				// slot pulses above 0.8.
				dPadIconSet.wearMask.color = Color.clear.LerpTo (Color.red, inventory [i].wearFraction);
				dPadIconSet.anim.SetBool ("Pulse", inventory [i].wearFraction > 0.8f);
			} else {
				dPadIconSet.icon.color = Color.clear;
			}
		}
	}
	#endregion

	#region Animation Events
	/// <summary>
	/// Animation event. Sound and dust follow rawSpeed, which is a squared speed, so the run sound
	/// starts above about 1.41 units/s.
	/// </summary>
	[UsedImplicitly]
	private void Footstep ()
	{
		// Ensure she's not mid-air.
		if (!cc.isGrounded) {
			return;
		}

		if (debugThis) {
			Debug.Log ("Player Footstep func called");
		}

		if (isInWater && rawSpeed > 0f) {
			sound.Play ("FootstepWater");
			SparklerManager.Emit ("WaterSplash", pos);
			SparklerManager.Emit ("WaterRing", pos);
		} else if (rawSpeed > 2f) {
			sound.Play ("FootstepRun");
			SparklerManager.Emit ("DustPuff", pos, 2);
		} else if (rawSpeed > 0f) {
			sound.Play ("FootstepWalk");
			SparklerManager.Emit ("DustPuff", pos);
		}
	}

	/// <summary>
	/// Footstep event for inactive animations; it plays regardless of speed.
	/// </summary>
	private void InactiveFootStep ()
	{
		if (debugThis) {
			Debug.Log ("Player InactiveFootStep func called");
		}

		sound.Play ("FootstepWalk");
		SparklerManager.Emit ("DustPuff", pos);
	}

	[UsedImplicitly]
	private void Climbstep ()
	{
		if (state != States.climbing || vel.magnitude <= 0f) {
			return;
		}

		sound.Play (climbType == ClimbType.ladder ? "ClimbLadder" : "ClimbVines");
	}
	
	private void LandInWater ()
	{
		sound.Play ("JumpLandWater");
		SparklerManager.Emit ("WaterSplash", pos);
		SparklerManager.Emit ("WaterRing", pos);
	}

	/// <summary>
	/// Animation event that emits a single dust puff at the player's feet.
	/// </summary>
	[UsedImplicitly]
	private void DustTrail ()
	{
		if (debugThis) {
			Debug.Log ("Player DustTrail func called");
		}

		SparklerManager.Emit ("DustPuff", transform.position, 1);
	}
	#endregion

	#region Transitions
	/// <summary>
	/// Prepares the player for a new scene transition, which results in the player object
	/// being reinitialized in the subsequent scene.
	/// </summary>
	/// <param name="transitionZonePos">Transition zone position, used to align the Player.</param>
	/// <param name="transAnim">Transition animation state to play, if any.</param>
	/// <param name="moveOut">Whether to manipulate the animator to portray movement out of the scene.</param>
	public void TransitionOutOfLevel (Vector3 transitionZonePos, string transAnim, bool moveOut)
	{
		vulnerable = false;

		if (transAnim == string.Empty) {
			InactiveInit ();
		} else {
			InactiveInit ("animState?", transAnim);
		}

		// Walks toward the transition zone with a forward boost of 3 units/s while the player is
		// inactive.
		if (moveOut) {
			transform.forward = Flatten (transitionZonePos - transform.position);
			anim.SetFloat ("Speed", 1f);
			forwardBoost = 3f;
		}
	}

	/// <summary>
	/// Opens the curtain over 3 s, makes the player vulnerable, and puts out and stows a lit torch.
	/// It then plays either the resting spawn or the entry animation, standing up 2.5 s later, and
	/// snaps the camera rig to the player. playOnEntry is used once and then reset to its default.
	/// </summary>
	private void TransitionIntoLevel ()
	{
		Curtain.OpenOverTime (3f);

		forwardBoost = 0f;
		rootMotion = false;
		vulnerable = true;

		CutsceneCameraTween.cutsceneRunning = false;

		if (torch && torch.lit) {
			ExtinguishTorch ();
			TorchToBack ();
			// Clears animator layer 3.
			anim.Play ("NoAnim", 3);
		}

		if (cameFromCampfire) {
			cameFromCampfire = false;
			StartCoroutine (SpawnResting ());
		} else {
			InactiveInit ("animState?", playOnEntry, "idleTime?", 2.5f);
			playOnEntry = "WALKTOZERO";
		}

		CamRig.instance.pos = pos;
		CamRig.instance.rot = rot;
	}
	#endregion

	#region Face
	/// <summary>
	/// Sets a face trigger and the time that UpdateAnimation counts down and feeds to the face
	/// animator as EmoteTime.
	/// </summary>
	public void SetFace (string trigger, float emoteTimer)
	{
		faceAnim.SetTrigger (trigger);
		faceTimer = emoteTimer;
	}

	public void SetFaceAngry (float emoteTimer)
	{
		SetFace ("Angry", emoteTimer);
	}

	public void SetFaceHappy (float emoteTimer)
	{
		SetFace ("Happy", emoteTimer);
	}

	public void SetFacePain (float emoteTimer)
	{
		SetFace ("Pain", emoteTimer);
	}

	public void SetFaceSad (float emoteTimer)
	{
		SetFace ("Sad", emoteTimer);
	}

	public void SetFaceShocked (float emoteTimer)
	{
		SetFace ("Shocked", emoteTimer);
	}

	public void SetFaceYawn (float emoteTimer)
	{
		SetFace ("Yawn", emoteTimer);
	}

	public void SetFaceShout (float emoteTimer)
	{
		SetFace ("Shout", emoteTimer);
	}
	#endregion

	#region Combat
	/// <summary>
	/// Regeneration waits 7 s after the last hit, then fills 5 hp/s up to hpRegenCutoff and snaps
	/// to it. A hit from 60 to 45 regains 15; a hit from 60 to 35 regains only 5, because the
	/// cutoff drops to 40.
	/// </summary>
	private void UpdateHealth ()
	{
		if (!isDead) {
			if (regenTimer <= 0f) {
				if (hp < hpRegenCutoff) {
					hp += Time.deltaTime * regenHpPerSecond;
				} else {
					hp = hpRegenCutoff;
				}
			} else {
				regenTimer -= Time.deltaTime;
			}
		}

		// Below one pip (20 hp), the face stays sad.
		if (hp < hpPerPip) {
			SetFace ("Sad", 1f);
		}

		if (stunTimer > 0f) {
			stunTimer -= Time.deltaTime;
		}

		// The poison layer weight follows poisonIntensity, which drains by 1 per second.
		anim.StepLayerWeight (anim.GetLayerIndex ("Poisoned"), poisonIntensity, 5f);
		poisonIntensity -= Time.deltaTime;
	}

	/// <summary>
	/// Rounds hp up to a multiple of hpPerPip: 45 gives 60, 40 stays 40, and 0 or less gives 0.
	/// </summary>
	private static void SetRegenCutoff ()
	{
		hpRegenCutoff = 0f;
		while (Player.hp > hpRegenCutoff) {
			hpRegenCutoff += hpPerPip;
		}
	}
	
	/// <summary>
	/// Interface overload that flinches and uses the Collapse death animation.
	/// </summary>
	public bool Hurt (int damage, DamageTypes type, Vector3 dir, bool fromPlayer = false)
	{
		return Hurt (damage, type, dir, true, "Collapse");
	}

	/// <summary>
	/// Ignored while dead, invulnerable, or for non-positive damage; returns whether damage was
	/// applied. Otherwise it restarts the regen delay and lowers hp and the regen cutoff, then
	/// reacts: death at 0 hp; otherwise a flyback when airborne or above 15 damage, or a flinch
	/// when allowed, unless react is false or the player is externally controlled. It also leaves
	/// first person, ends weapon hits, and drops the hat one time in three.
	/// </summary>
	public bool Hurt (int damage, DamageTypes type, Vector3 dir, bool flinch, string deathAnim, bool react = true)
	{
		if (isDead || !vulnerable || damage <= 0) {
			return false;
		}

		if (debugThis) {
			Debug.Log ("Player Hurt called");
		}

		regenTimer = regenDelay;
		hp -= damage;
		if (isCarryingHoldable) {
			DropHoldableCallback();
		}

		WardenBehaviour.uGUI.bloodPanel.anim.SetTrigger ("Peek");

		SetRegenCutoff ();
		PlayerHurtGreyFlash.Flash ();

		if (hp <= 0f) {
			Die (deathAnim);
		} else if (react && !isExternallyControlled) {
			if (!cc.isGrounded) {
				FlybackInit (dir);
			} else if (damage > 15) {
				FlybackInit (dir);
			} else if (state != States.flyback && flinch) {
				FlinchInit (dir);
			}
		}

		CamRig.EndFirstperson ();
		DisableWeapon ();

		// Try dropping the hat from time to time.
		if (hat != null && Random.Range (0, 3) == 0) {
			DropHat ();
		}

		return true;
	}

	/// <summary>
	/// Campfire regeneration at 25 hp/s, with the cutoff set to hp so UpdateHealth keeps what was
	/// gained.
	/// </summary>
	public void TickCampfireHealthRegen ()
	{
		hp += Time.deltaTime * regenHpPerSecond * 5f;
		if (hp > maxHp) {
			hp = maxHp;
		}
		hpRegenCutoff = hp;
	}

	/// <summary>
	/// Shared by death and void-out. It stops motion, turns off damage and targeting, plays the
	/// matching death voice, sets the Dead pose and the death camera, and cancels pending Invokes.
	/// </summary>
	private void EndPlayerLife (string animName)
	{
		if (debugThis) {
			Debug.Log ("Player EndPlayerLife started");
		}
		
		forwardBoost = vel.x = vel.z = 0f;
		slopeVel = Vector3.zero;
		vulnerable = targetable = false;
		
		if (activeWeapon) {
			activeWeapon.EndAttack ();
		}

		if (animName == "DeathFall") {
			PlayVoice ("DieFallVO");
		} else if (animName == "WaterSurfaceTension") {
			PlayVoice ("DieDrownVO");
			sound.Play ("JumpLandWater");
			SparklerManager.Emit ("WaterSplash", transform.position);
			SparklerManager.Emit ("WaterRing", transform.position);
		} else {
			PlayVoice ("DieInjuryVO");
		}
		
		anim.ResetTrigger ("Default");
		anim.SetBool ("Dead", true);
		SetFace ("Sleeping", 99f);
		
		InactiveInit ("animCrossfade?", animName);
		CamRig.DeathCam ();

		CancelInvoke ();
		this.ResetTimescale ();

		if (debugThis) {
			Debug.Log ("Player EndPlayerLife finished");
		}
	}

	/// <summary>
	/// Starts the respawn sequence and counts a defeat for the Tavian and Medeira forms.
	/// </summary>
	public void Die (string animName)
	{
		StartCoroutine (Respawn (animName));

		// Stat update!
		if (wardenForm == WardenForms.Tavian) CheevoManager.IncrementStat (eStats.TimesDefeatedTavian);
		if (wardenForm == WardenForms.Medeira) CheevoManager.IncrementStat (eStats.TimesDefeatedMedeira);
	}

	/// <summary>
	/// After 4 s, restores full health, restarts the idle loop and reloads the scene; isRespawning
	/// makes the reloaded scene's placeholder keep the checkpoint. If the current form is locked, a
	/// Tavian prefab is spawned as a shapeshift first.
	/// </summary>
	private IEnumerator Respawn (string animName)
	{
		if (debugThis) {
			Debug.Log ("Player Respawn started");
		}

		hp = 0f;
		SetRegenCutoff ();
		
		EndPlayerLife (animName);
		yield return new WaitForSeconds (4f);
		
		isRespawning = true;

		anim.SetBool ("Dead", false);
		hp = maxHp;
		SetRegenCutoff ();
		// The idle loop ends with death, so it starts again with the new life.
		StartCoroutine (RunIdleBehaviours ());
		vulnerable = debugVulnerability;
		targetable = true;
		anim.speed = 1f;

		if (!IsWardenUnlocked(wardenForm)) {
			isShapeshifting = true;
			Instantiate (wardenPrefabs[(int)WardenForms.Tavian], transform.position, transform.rotation);
		}

		WardenSceneManager.ReloadScene ();

		if (debugThis) {
			Debug.Log ("Player Respawn finished");
		}
	}

	public void VoidOut (string animName)
	{
		if (voiding) {
			return;
		}
		StartCoroutine (VoidIn (animName));
	}

	/// <summary>
	/// Returns to the checkpoint without a scene reload or health loss. 4 s after the death pose it
	/// restores lighting, reopens the curtain and teleports to the checkpoint, unless the stored
	/// checkpoint position is the origin.
	/// </summary>
	private IEnumerator VoidIn (string animName)
	{
		if (debugThis) {
			Debug.Log ("Player VoidIn started");
		}

		voiding = true;

		EndPlayerLife(animName);
		yield return new WaitForSeconds(4f);

		AmbientLightController.SetStates (checkpointLightState, checkpointFogState);
		Curtain.OpenOverTime (2f);
		
		anim.SetBool ("Dead", false);
		CamRig.UndeathCam ();
		vulnerable = debugVulnerability;
		targetable = true;
		
		if (checkpointPos != Vector3.zero) {
			RestoreCheckpoint ();
		}

		StandInit ();
		if (hat) {
			// Returns the hat to its attachment point.
			hat.transform.localPosition = Vector3.zero;
		}

		voiding = false;

		if (debugThis) {
			Debug.Log ("Player VoidIn finished");
		}
	}

	/// <summary>
	/// Adds one pip plus 1 hp, capped at maxHp; 33 becomes 54, with a cutoff of 60.
	/// </summary>
	public void RestoreHealthPip ()
	{
		hp += hpPerPip + 1f;
		if (hp > maxHp) {
			hp = maxHp;
		}
		SetRegenCutoff ();
	}

	public void IncreaseMaxHealth ()
	{
		// Pips stop at 18, but health is refilled either way.
		if (hpPips < maxHpPips) {
			++hpPips;
		}
		// Refreshes the top of the HP bar so that just getting a new HP pip doesn't cause you to start with an empty chunk.
		hpRegenCutoff = maxHp;
		hp = maxHp;
	}
	#endregion
	
	#region Inventory
	/// <summary>
	/// Weapon slots and the torch button work only while standing. A lit torch is forced into the
	/// hand and the put-away animation plays; an unlit torch plays the take-out animation.
	/// </summary>
	private void UpdateInventory ()
	{
		if (state == States.standing) {
			if (WardenBehaviour.rewired.GetButtonDown ("Weapon1")) {
				PressDpadWeapon (0);
			} else if (WardenBehaviour.rewired.GetButtonDown ("Weapon2")) {
				PressDpadWeapon (1);
			} else if (WardenBehaviour.rewired.GetButtonDown ("Weapon3")) {
				PressDpadWeapon (2);
			} else if (WardenBehaviour.rewired.GetButtonDown ("Torch")) {
				WardenBehaviour.uGUI.weapons.ShowGlow (0f);
				if (!torch) {
					return;
				} else if (torch.lit) {
					TorchToHand (true);
					Fidget("TorchAway");
				} else {
					Fidget("TorchOut");
				}
			}
		}

		int torchOverrideLayer = anim.GetLayerIndex ("TorchOverride");
		// The torch override layer is off only while a lit torch is somewhere other than the left
		// hand.
		anim.StepLayerWeight (torchOverrideLayer, torch && torch.lit && torch.transform.parent != locators.lHand ? 0 : 1, 5f);

		// CombatWeight blends to 2 for a drawn two-handed weapon, 1 for a drawn one-handed weapon,
		// and 0 otherwise.
		anim.SetFloat("CombatWeight", activeWeapon && weaponDrawn ? activeWeapon.twoHanded ? 2 : 1 : 0, 0.2f, Time.deltaTime);
	}

	/// <summary>
	/// Slot glow angles are 270, 180 and 90 for slots 0, 1 and 2. Pressing the slot of the drawn
	/// weapon sheathes it; pressing another filled slot draws that weapon.
	/// </summary>
	private void PressDpadWeapon (int index)
	{
		WardenBehaviour.uGUI.weapons.ShowGlow (270 - index * 90);
		if (activeWeaponIndex == index && weaponDrawn) {
			SheatheActiveWeapon (false);
		} else if (inventory.Count > index && inventory [index]) {
			EquipWeapon (inventory [index], false);
		}
	}

	private void Fidget (string animTrigger)
	{
		StartCoroutine (DoFidgeting (animTrigger));
	}

	/// <summary>
	/// Plays a short animation without stopping movement. The player stays inactive but moves with
	/// the stick at a speed easing toward walkSpeed until StandInit fires after delay. The Invoke
	/// follows InactiveInit because InactiveInit cancels pending Invokes.
	/// </summary>
	private IEnumerator DoFidgeting (string animTrigger, float delay = 2f)
	{
		InactiveInit ("animTrigger?", animTrigger, "resetSpeeds?", false, "endTargeting?", false);
		Invoke ("StandInit", delay);

		float fidgetSpeed = vel.magnitude;

		while (state == States.inactive) {
			fidgetSpeed = fidgetSpeed.Lerp (walkSpeed, Time.deltaTime);
			vel.x = Mathf.MoveTowards (vel.x, inputVel.x * fidgetSpeed, Time.deltaTime * 30f);
			vel.z = Mathf.MoveTowards (vel.z, inputVel.y * fidgetSpeed, Time.deltaTime * 30f);
			yield return null;
		}
	}

	/// <summary>
	/// An instant pickup applies at once; otherwise the PickupWeapon animation plays, with the
	/// weapon kept in weaponPickup for PickupWeaponCallback.
	/// </summary>
	public void PickupWeapon (NewWeapon wep, bool instant)
	{
		weaponPickup = wep;
		if (instant) {
			PickupWeaponCallback ();
		} else {
			InactiveInit ("animTrigger?", "PickupWeapon");
		}
	}

	private void PickupWeaponCallback ()
	{
		if (!weaponPickup) {
			return;
		}

		// At three weapons, the active one is dropped back into the world and the new one takes
		// its slot: [A, B, C] with B active becomes [A, P, C].
		if (inventory.Count >= inventory.Capacity) {
			int index = activeWeaponIndex;
			DropWeapon (activeWeapon);
			inventory.Insert (index, weaponPickup);
		} else {
			inventory.Add (weaponPickup);
		}

		EquipWeapon (weaponPickup, true);
		weaponPickup.InitPlayerEquip ();

		// Cheevo Weapon Stats
		CheevoManager.SetStat (eStats.WeaponsEquipped, inventory.Count);
		int wepID;
		// A digit at index 1 of the weapon's name is reported as a stat; other names skip it.
		if (int.TryParse (weaponPickup.name.Substring (1, 1), out wepID)) {
			CheevoManager.SetStat (eStats.WeaponsHaveBeenEquipped, wepID);
		}

		weaponPickup = null;
	}

	/// <summary>
	/// Redraws the current weapon at once, without an animation.
	/// </summary>
	public void EquipActiveWeapon ()
	{
		if (!activeWeapon) {
			return;
		}

		desiredWeapon = activeWeapon;
		EquipWeaponCallback ();
	}

	/// <summary>
	/// Non-instant equips play the Draw animation, whose WeaponToHand event then runs
	/// EquipWeaponCallback with desiredWeapon.
	/// </summary>
	private void EquipWeapon (NewWeapon wep, bool instant)
	{
		if (!wep) {
			return;
		}

		desiredWeapon = wep;
		if (instant) {
			EquipWeaponCallback ();
		} else {
			Fidget ("Draw");
		}
	}

	private void EquipWeaponCallback ()
	{
		if (!desiredWeapon) {
			return;
		}

		// Ensure that we remove any existing weapon first, if needed.
		if (activeWeapon && activeWeapon != desiredWeapon) {
			WeaponToSheathe ();
		}

		activeWeapon = desiredWeapon;

		anim.SetFloat ("WeaponStyleF", (float)desiredWeapon.style);
		anim.SetInteger ("WeaponStyleI", (int)desiredWeapon.style);

		// A lit torch goes to the back for two-handed weapons and to the left hand otherwise.
		if (torch && torch.lit) {
			if (desiredWeapon.twoHanded) {
				TorchToBack ();
			} else {
				TorchToHand ();
			}
		}
		Internal_WeaponToHand ();
	}

	/// <summary>
	/// Instant sheathing moves the weapon to its holster now. Otherwise the weapon's Sheathe runs
	/// and the animator gets the holster type before the Sheathe animation.
	/// </summary>
	public void SheatheActiveWeapon (bool instant)
	{
		if (!activeWeapon) {
			return;
		}
		if (instant) {
			WeaponToSheathe ();
		} else {
			activeWeapon.Sheathe ();
			anim.SetInteger ("Holster", (int)activeWeapon.holster);
			Fidget ("Sheathe");
		}
	}

	/// <summary>
	/// Removes the weapon from the inventory and turns it back into a world pickup.
	/// </summary>
	private void DropWeapon (NewWeapon wep)
	{
		if (activeWeapon == wep) {
			activeWeapon = null;
		}
		inventory.Remove (wep);
		if (wep) {
			wep.InitPickup (false);
		}
	}

	/// <summary>
	/// Removes a broken weapon without turning it into a pickup.
	/// </summary>
	public void WeaponShattered (NewWeapon wep)
	{
		if (activeWeapon == wep) {
			activeWeapon = null;
		}
		inventory.Remove (wep);
	}

	public void ShatterActiveWeapon ()
	{
		if (activeWeapon) {
			activeWeapon.Shatter ();
		}
	}

	/// <summary>
	/// Destroys the carried weapon objects and empties the list.
	/// </summary>
	public void ClearInventory ()
	{
		foreach (NewWeapon wep in inventory) {
			if (wep) {
				Destroy (wep.gameObject);
			}
		}
		inventory.Clear ();
	}

	/// <summary>
	/// Animation event at the start of a hit; it ends turning for this swing and starts the
	/// weapon's attack.
	/// </summary>
	[UsedImplicitly]
	private void EnableWeapon ()
	{
		canAttackTurn = false;
		if (activeWeapon && weaponDrawn) {
			activeWeapon.StartAttack ();
		}
	}

	private void DisableWeapon ()
	{
		if (debugThis) {
			Debug.Log ("Player called DisableWeapon");
		}

		if (activeWeapon && weaponDrawn) {
			activeWeapon.EndAttack ();
		}
	}

	[UsedImplicitly]
	private void SmashEvent ()
	{
		if (activeWeapon) {
			activeWeapon.SmashEvent ();
		}
	}
	#endregion

	#region Equipment Animations
	public void PauseAnim (float seconds)
	{
		StartCoroutine (AnimStopper (seconds));
	}

	/// <summary>
	/// Freezes the animator for the given seconds of scaled time, then sets its speed to 1
	/// regardless of the speed before.
	/// </summary>
	private IEnumerator AnimStopper (float seconds)
	{
		anim.speed = 0f;
		yield return new WaitForSeconds (seconds);
		anim.speed = 1f;
	}
	
	/// <summary>
	/// Marks the weapon sheathed, hides any weapons already on that holster so only this one shows,
	/// and parents it there with zero local offset and rotation.
	/// </summary>
	private void WeaponToSheathe ()
	{
		if (activeWeapon == null) {
			return;
		}
		
		weaponDrawn = false;

		Transform sheath = null;
		switch (activeWeapon.holster) {
		case NewWeapon.Holster.swordHip:
			sheath = locators.swordHip;
			break;
		case NewWeapon.Holster.axeHip:
			sheath = locators.axeHip;
			break;
		case NewWeapon.Holster.hammerBack:
			sheath = locators.hammerBack;
			break;
		case NewWeapon.Holster.axeBack:
			sheath = locators.axeBack;
			break;
		}

		HideWepsOnLocator (sheath);
		activeWeapon.transform.parent = sheath;
		activeWeapon.transform.localPosition = activeWeapon.transform.localEulerAngles = Vector3.zero;
		if (torch && torch.lit) {
			TorchToHand ();
		}
	}
	
	[UsedImplicitly]
	private void WeaponToHand ()
	{
		EquipWeaponCallback ();
	}

	/// <summary>
	/// Shows the weapon, parents it to the right hand and marks it drawn.
	/// </summary>
	private void Internal_WeaponToHand ()
	{
		if (activeWeapon == null) {
			return;
		}
		
		activeWeapon.Show ();
		weaponDrawn = true;
		activeWeapon.transform.parent = locators.rHand;
		activeWeapon.transform.localPosition = activeWeapon.transform.localEulerAngles = Vector3.zero;
		activeWeapon.Draw ();
	}
	
	/// <summary>
	/// Shows only the first weapon found under the locator.
	/// </summary>
	[UsedImplicitly]
	private void ShowFirstWepOnLocator (Transform loc)
	{
		if (!loc) {
			return;
		}

		NewWeapon[] wepsOnLoc = loc.GetComponentsInChildren<NewWeapon> ();
		for (int i = 0; i < wepsOnLoc.Length; ++i) {
			wepsOnLoc [i].Show ();
			return;
		}
	}
	
	private static void HideWepsOnLocator (Transform loc)
	{
		if (!loc) {
			return;
		}

		NewWeapon[] wepsOnLoc = loc.GetComponentsInChildren<NewWeapon> ();
		for (int i = 0; i < wepsOnLoc.Length; ++i) {
			wepsOnLoc [i].Hide ();
		}
	}
	#endregion

	#region Torch
	/// <summary>
	/// Creates the torch once, from resources, on the back locator and shows its HUD icon.
	/// </summary>
	public void GiveTorch ()
	{
		if (torch) {
			return;
		}

		torch = ((GameObject)Instantiate (Resources.Load ("Torch"))).GetComponent<Torch> ();
		torch.transform.parent = locators.torchBack;
		torch.transform.localPosition = torch.transform.localEulerAngles = Vector3.zero;
		WardenBehaviour.uGUI.weapons.torchIcon.icon.color = Color.white;
	}

	/// <summary>
	/// Animation event that lights the torch and the player's fire lights.
	/// </summary>
	[UsedImplicitly]
	private void LightTorch ()
	{
		if (!torch) {
			return;
		}

		torch.Light ();

		foreach (FlickeringFire fire in torchLights) {
			fire.myLight.enabled = true;
		}

		WardenBehaviour.uGUI.weapons.torchIcon.anim.SetBool ("Magnify", true);
	}

	private void ExtinguishTorch ()
	{
		if (!torch) {
			return;
		}

		torch.Extinguish ();

		foreach (FlickeringFire fire in torchLights) {
			fire.myLight.enabled = false;
		}

		WardenBehaviour.uGUI.weapons.torchIcon.anim.SetBool ("Magnify", false);
	}
	
	public void TorchToBack ()
	{
		if (!torch) {
			return;
		}
		torch.transform.parent = locators.torchBack;
		torch.transform.localPosition = torch.transform.localEulerAngles = Vector3.zero;
	}

	private void TorchToHand ()
	{
		TorchToHand (false);
	}

	/// <summary>
	/// A two-handed active weapon keeps the torch on the back unless force is set.
	/// </summary>
	private void TorchToHand (bool force)
	{
		if (!torch) {
			return;
		}

		if (!force && activeWeapon && activeWeapon.twoHanded) {
			return;
		}

		torch.transform.parent = locators.lHand;
		torch.transform.localPosition = torch.transform.localEulerAngles = Vector3.zero;
	}
	#endregion

	#region Holdables
	/// <summary>
	/// Plays the pickup animation and stands after 1 s; the PickupHoldableCallback event does the
	/// actual attaching.
	/// </summary>
	private void PickupHoldable ()
	{
		anim.ResetTrigger ("Default");
		InactiveInit ("animTrigger?", "HoldablePickup", "idleTime?", 1);
	}

	[UsedImplicitly]
	private void PickupHoldableCallback ()
	{
		if (!currentHoldable) {
			return;
		}

		// The offset passed is 0.1 m left and 0.1 m back, computed in world space at pickup time.
		currentHoldable.Pickup (locators.rHand, transform.right * -0.1f + transform.forward * -0.1f);
		isCarryingHoldable = true;
		TorchToBack ();
		PlayVoice ("ObjectPickUpVO");
	}

	/// <summary>
	/// "dropHoldable?" false stops InactiveInit from releasing the holdable immediately, leaving
	/// that to DropHoldableCallback.
	/// </summary>
	private void DropHoldable ()
	{
		if (!currentHoldable) {
			return;
		}

		InactiveInit ("animTrigger?", "HoldableDrop", "idleTime?", 1, "endTargeting?", false, "dropHoldable?", false);
	}

	private void DropHoldableCallback ()
	{
		if (!currentHoldable) {
			return;
		}

		currentHoldable.Drop ();
		isCarryingHoldable = false;
		if (torch && torch.lit) {
			TorchToHand ();
		}
		PlayVoice ("ObjectDropVO");
	}

	private void ThrowHoldable ()
	{
		InactiveInit ("animTrigger?", "HoldableThrow", "idleTime?", 1, "endTargeting?", false, "dropHoldable?", false);
		PlayVoice ("ObjectThrowVO");
	}

	[UsedImplicitly]
	private void ThrowHoldableCallback ()
	{
		if (!currentHoldable) {
			return;
		}

		sound.Play ("ThrowHoldable");
		// Thrown with a vector of length 1000 toward the target's head, or along the facing when
		// there is no target.
		currentHoldable.Throw (target ? (target.head.pos - head.pos).normalized * 1000f : transform.forward * 1000f);
		isCarryingHoldable = false;
		if (torch && torch.lit) {
			TorchToHand ();
		}
	}

	/// <summary>
	/// Drops at once with no animation and returns the animator to default.
	/// </summary>
	public void ForceDropHoldable ()
	{
		if (!currentHoldable) {
			return;
		}

		currentHoldable.Drop ();
		anim.SetTrigger ("Default");
		isCarryingHoldable = false;
	}

	/// <summary>
	/// Reacts only when the removed holdable is the current one.
	/// </summary>
	public void ExternalRemoveHoldable (Holdable h)
	{
		if (currentHoldable != h) {
			return;
		}

		isCarryingHoldable = false;
		StandInit ();
	}
	#endregion

	#region Serialization
	/// <summary>
	/// Writes the current scene, motes, health upgrades (pips above 3) and active form, and
	/// replaces this form's weapon list with mementos of the carried weapons.
	/// </summary>
	public void UpdateSaveState ()
	{
		SaveSystem.state.currentScene = WardenSceneManager.sceneName;
		SaveSystem.state.weaponLists.Remove (wardenForm);
		List<WeaponMemento> wepList = new List<WeaponMemento> ();
		foreach (NewWeapon wep in inventory) {
			if (wep) {
				wepList.Add (wep.GetMemento ());
			}
		}
		SaveSystem.state.weaponLists.Add (wardenForm, wepList);
		SaveSystem.state.numMotes = Player.motes;
		SaveSystem.state.numHealthUpgrades = Player.hpPips - 3;
		SaveSystem.state.activeWardenIndex = (int)wardenForm;
	}

	public void WriteSaveState ()
	{
		UpdateSaveState ();
		SaveSystem.instance.WriteSave ();
	}

	/// <summary>
	/// Applies the saved stats and positions the player at the last campfire spawn point, then
	/// instantiates the saved form flagged as a shapeshift so that form's Awake takes over.
	/// </summary>
	private void LoadSaveState ()
	{
		// First ensure next nav isn't a double shapeshift.
		loadSave = false;

		// Character stats which just need to be applied.
		Player.motes = SaveSystem.state.numMotes;
		Player.hpPips = 3 + SaveSystem.state.numHealthUpgrades;
		Player.spawnPoint = SaveSystem.state.lastCampfireSpawnPoint;

		// Remain consistent for the warden transitions.
		StartAtSpawnpoint (transform);
		isShapeshifting = true;

		// And now load the prefab.
		Instantiate (wardenPrefabs [SaveSystem.state.activeWardenIndex], transform.position, transform.rotation);
	}

	/// <summary>
	/// Rebuilds this form's weapons from the save, skipping mementos that cannot be rebuilt or are
	/// worn past maximum. Each loaded weapon is made active and sheathed instantly, so the last one
	/// loaded ends as the sheathed active weapon. A form with no entry keeps its current inventory.
	/// </summary>
	private void LoadInventory ()
	{
		Debug.Log (name + " - Loading inventory", this);
		if (SaveSystem.state.weaponLists.ContainsKey (wardenForm)) {
			inventory.Clear ();

			Debug.Log (name + " - Save file DOES have weapons for this warden", this);
			foreach (WeaponMemento wepMemento in SaveSystem.state.weaponLists [wardenForm]) {
				Debug.Log (name + " - Loading memento " + wepMemento.name + " - " + wepMemento.wear, this);
				NewWeapon wep = NewWeapon.ReconstructWeapon (wepMemento);
				if (!wep) {
					Debug.LogWarning ("Cannot reconstruct weapon memento '" + wepMemento.name + "', name crumb wasn't found in save file.");
				} else if (wep.wear > wep.maxWear) {
					Debug.LogWarning ("Cannot reconstruct weapon memento '" + wepMemento.name + "', weapon wear above maximum wear.");
				} else {
					wep.InitPlayerEquip ();
					inventory.Add (wep);
					activeWeapon = wep;
					SheatheActiveWeapon (true);
					Debug.Log (name + " - Weapon " + wep.name + " successfully reconstructed", wep);
				}
			}
		}

		Debug.Log (name + " - Finished loading inventory, now has " + inventory.Count + " weapons", this);
	}

	/// <summary>
	/// Resets the static player stats back to a fresh game state.
	/// </summary>
	public static void ResetStats ()
	{
		motes = 0;
		hpPips = 3;
		hp = maxHp;
		// A fresh list drops references to points of interest from the previous session.
		lookTargets = new List<PointOfInterest> ();
		isShapeshifting = isRespawning = isExternallyControlled = cameFromCampfire = runDisabled = jumpDisabled = false;
		spawnPoint = string.Empty;
		playOnEntry = "WALKTOZERO";
		if (instance) {
			instance.ClearInventory ();
		}
	}
	#endregion

	#region Gameplay
	/// <summary>
	/// Adds one second of play time per scaled second, carrying into minutes and hours. It stops
	/// when this object is no longer the instance and makes no progress while time scale is 0.
	/// </summary>
	private IEnumerator IncrementPlayTime ()
	{
		while (instance == this) {
			++SaveSystem.state.seconds;
			if (SaveSystem.state.seconds >= 60) {
				SaveSystem.state.seconds -= 60;
				++SaveSystem.state.minutes;
			}
			
			if (SaveSystem.state.minutes >= 60) {
				SaveSystem.state.minutes -= 60;
				++SaveSystem.state.hours;
			}
			yield return new WaitForSeconds(1f);
		}
	}

	/// <summary>
	/// Steps up to two forms in the given direction, wrapping over 3: from form 2 going +1 it tries
	/// 0 and then 1. It switches to the first unlocked form found and does nothing if neither other
	/// form is unlocked.
	/// </summary>
	private void TrySwitchWarden (int direction)
	{
		int scanningForm = (int)wardenForm;
		// Let's try checking at most twice.
		for (int i = 0; i < 2; ++i) {
			scanningForm += direction;
			// Loop the form index around if it goes out of bounds.
			if (scanningForm < 0) {
				scanningForm = numWardenForms - 1;
			} else if (scanningForm >= numWardenForms) {
				scanningForm = 0;
			}

			if (IsWardenUnlocked((WardenForms)scanningForm)) {
				break;
			}
		}

		if (scanningForm != (int)wardenForm && IsWardenUnlocked((WardenForms)scanningForm)) {
			StartShapeshift (scanningForm, true);
		}
	}

	private static bool IsWardenUnlocked (WardenForms form)
	{
		switch (form) {
		case WardenForms.Tavian:
			return true;
		case WardenForms.Medeira:
			return GetProgressFlag.CheckFlag (eProgressFlags.Warden_MedeiraUnlocked);
		case WardenForms.Bitt:
			return GetProgressFlag.CheckFlag (eProgressFlags.Warden_BittUnlocked);
		default:
			return false;
		}
	}

	public void StartShapeshift (int id, bool playAnim)
	{
		StartCoroutine (instance.Shapeshift (id, playAnim));
	}

	/// <summary>
	/// Saves the game, slows time from 1 to 0.1 over about 0.9 s of real time, restores it, drops
	/// the hat, then spawns the new form's prefab.
	/// </summary>
	private IEnumerator Shapeshift (int id, bool playAnim)
	{
		targetable = vulnerable = false;
		isShapeshifting = true;

		if (playAnim) {
			InactiveInit ("animTrigger?", "Shapeshift");
		} else {
			InactiveInit ();
		}
		
		SparklerManager.Emit ("ShapeshiftCharge", pos + Vector3.up);
		SparklerManager.Emit ("MoteCollectSpeck", pos, 20);
		WardenBehaviour.uGUI.guiSounds.Play ("Shapeshift");
		
		WriteSaveState ();
		
		while (Time.timeScale > 0.1f) {
			Time.timeScale = Mathf.MoveTowards (Time.timeScale, 0.1f, Time.unscaledDeltaTime);
			yield return null;
		}
		
		this.ResetTimescale ();

		DropHat ();

		SparklerManager.Stop ("ShapeshiftCharge");
		
		// The new instance's Awake takes over from here through its shapeshifting path.
		Instantiate (wardenPrefabs[id], transform.position, transform.rotation);
	}
	
	/// <summary>
	/// Assign a template list for each of the available lists.
	/// </summary>
	private void AssignTargetGroups ()
	{
		// Enemies and generic targets are always candidates; each form adds its own power targets.
		potentialTargets.Clear ();
		potentialTargets.Add (EnemyScript.enemies);
		potentialTargets.Add (GenericTargetable.genericTargets);

		switch (wardenForm) {
		case WardenForms.Tavian:
			potentialTargets.Add (SlingRingTarget.slingRings);
			break;
		case WardenForms.Medeira:
			potentialTargets.Add (FlourishTarget.flourishTargets);
			break;
		case WardenForms.Bitt:
			potentialTargets.Add (FireFunnelPot.firePots);
			break;
		}
	}
	
	public void Teleport (Vector3 newPos)
	{
		Teleport(newPos, transform.rotation);
	}

	public void Teleport (Vector3 newPos, Quaternion newRot)
	{
		Teleport(newPos, newRot * Vector3.forward);
	}

	/// <summary>
	/// Every overload ends here, setting position and facing directly.
	/// </summary>
	public void Teleport (Vector3 newPos, Vector3 newFwd)
	{
		transform.position = newPos;
		transform.forward = newFwd;
	}
	#endregion
	#region Hat Handling
	/// <summary>
	/// Deactivates any previous hat, then shows the hair variant the new hat asks for.
	/// </summary>
	public void EquipHat (Hat newHat)
	{
		if (hat) {
			hat.Deactivate ();
		}

		hat = newHat;
		switch (hat.hairType) {
		case Hat.hatHairType.FullHair:
			fullHairObj.SetActive (true);
			hatHairObj.SetActive (false);
			break;
		case Hat.hatHairType.HatHair:
			fullHairObj.SetActive (false);
			hatHairObj.SetActive (true);
			break;
		case Hat.hatHairType.NoHair:
			fullHairObj.SetActive (false);
			hatHairObj.SetActive (false);
			break;
		}
	}

	/// <summary>
	/// Removes the hat and restores the full hair.
	/// </summary>
	private void DropHat ()
	{
		if (!hat) {
			return;
		}

		hat.Deactivate ();
		hat = null;
		fullHairObj.SetActive (true);
		hatHairObj.SetActive (false);
	}
	#endregion

	#region External Animation
	private void ResetTimescale ()
	{
		Time.timeScale = 1f;
	}
	#endregion
	#region Root Motion
	[UsedImplicitly]
	private void ResetAttackTrigger ()
	{
		anim.ResetTrigger ("Attack");
	}
	
	protected void RootMotionOn ()
	{
		rootMotion = true;
	}

	protected void RootMotionOff ()
	{
		rootMotion = false;
	}
	
	protected void FreezeVel ()
	{
		if (debugThis) {
			Debug.Log ("Freezing Velocity");
		}
		vel = Vector3.zero;
		slopeVel = Vector3.zero;
	}
	#endregion
	#region GenericUseTrigger
	public void ReleaseGenericUseObject (GenericUseTrigger requestor)
	{
		if (requestor == genericUseObject) {
			genericUseObject = null;
		}
	}
	#endregion
	#region Shared Functionality
	/// <summary>
	/// Wrapper for playing vocal sounds. Picks the voice clip variant that matches the
	/// current warden form.
	/// </summary>
	/// <param name="vo">Vo.</param>
	public bool PlayVoice (string vo)
	{
		// The clip name is the base name plus the form name. The sound system's result is
		// returned, and any other form returns false.
		switch (wardenForm) {
		case WardenForms.Tavian:
			return sound.Play (vo + "Tavian");
		case WardenForms.Medeira:
			return sound.Play (vo + "Medeira");
		case WardenForms.Bitt:
			return sound.Play (vo + "Bitt");
		default:
			return false;
		}
	}
	#endregion

	#region Hover State
	public Coroutine StartHover (float time, float speed)
	{
		return StartCoroutine (Hover (time, speed));
	}

	/// <summary>
	/// Floats for time seconds at the given speed, with gravity off, vertical speed held at 0 and
	/// Fall shown on B. It ends when time runs out, crouch is pressed or the player touches ground.
	/// It then starts a fall with no fall damage, removes the jets and redraws the weapon.
	/// </summary>
	private IEnumerator Hover (float time, float speed)
	{
		InactiveInit ("resetTimescale?", true, "gravity?", false);
		float t = time;
		isGrounded = false;

		anim.ResetTrigger ("BittPot");
		anim.SetBool ("Grounded", false);

		sound.Play ("FireThrust");

		GameObject[] jets = new GameObject[2];
		jets [0] = SparklerManager.Emit ("BittJet", locators.lHand.position, Vector3.down);
		jets [0].transform.SetParent (locators.lHand);
		jets [1] = SparklerManager.Emit ("BittJet", locators.rHand.position, Vector3.down);
		jets [1].transform.SetParent (locators.rHand);

		while (t > 0f && !WardenBehaviour.rewired.GetButton ("Crouch")) {
			WardenBehaviour.uGUI.faceButtons.b.text = "Fall".Localize ();
			WardenBehaviour.uGUI.faceButtons.b.lit = true;

			t -= Time.deltaTime;

			vel.x = Mathf.MoveTowards (vel.x, inputVel.x * speed, Time.deltaTime * 30f);
			vel.y = 0f;
			vel.z = Mathf.MoveTowards (vel.z, inputVel.y * speed, Time.deltaTime * 30f);

			if ((cc.collisionFlags & CollisionFlags.Below) == CollisionFlags.Below) {
				isGrounded = true;
				break;
			}

			foreach (GameObject jet in jets) {
				jet.transform.position = jet.transform.parent.position + Vector3.down * 0.1f;
				jet.transform.LookAt (jet.transform.position + Vector3.down);
			}

			yield return null;
		}

		sound.Stop ("FireThrust");
		useGravity = true;
		isExternallyControlled = false;
		targetable = true;
		JumpInit (true, false);

		foreach (GameObject jet in jets) {
			Destroy (jet);
		}
		EquipActiveWeapon ();
		if (torch && torch.lit) {
			TorchToHand ();
		}
	}
	#endregion
	#region Spawn Routines
	/// <summary>
	/// Sits at a campfire spawn, regenerating health each frame until crouch is pressed, then
	/// stands up and returns to standing after 1 s.
	/// </summary>
	private IEnumerator SpawnResting ()
	{
		InactiveInit ("animState?", "Sit");
		while (true) {
			if (debugThis) {
				Debug.Log ("SpawnResting");
			}
			TickCampfireHealthRegen ();

			WardenBehaviour.uGUI.faceButtons.b.text = "Stand".Localize ();
			WardenBehaviour.uGUI.faceButtons.b.lit = true;
			if (WardenBehaviour.rewired.GetButton ("Crouch")) {
				InactiveInit ("animTrigger?", "StandUp", "idleTime?", 1f);
				yield break;
			}
			yield return null;
		}
	}
	#endregion
}
