/*
 * Drives a third-person camera rig that follows Player.instance, run as a state machine, and also
 * handles pausing, screen shake and the camera post-effect settings. Update runs the per-frame
 * handler for idle, leash and control and follows the player unless targeting, frozen or lazy. It
 * then places the camera point, eases the field of view and pulls the camera in front of level
 * geometry. Targeting, first-person and lazy modes run as coroutines that loop only while state
 * keeps their value; zoning instead ramps back out once state changes. Static Begin/End methods
 * start or interrupt these modes through the single instance set in Awake. RunPause polls the
 * pause button, swaps audio snapshots and nearly stops time, while effect toggles persist in
 * PlayerPrefs and CamEffects reapplies them.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using System.Collections;
using UnityStandardAssets.ImageEffects;
using SolriVia;
using Rewired;

public class CamRig : WardenBehaviour {
	
	public enum States {
		idle=10,
		leash=20,
		control=30,
		target=40,
		zone=50,
		frozen=60,
		firstperson=70,
		lazy=80,
		transition=90
	}
	/// <summary>
	/// Set by the Init methods, the coroutines and the static entry points; the coroutines poll it
	/// to know when to stop.
	/// </summary>
	public States state { get; private set; }

	public AudioMixer globalMixer;
	
	[Range(1,20)][Tooltip("Speed at which the rig follows the player and adjusts to in-between pos when targeting")]
	private float moveSpeed = 6f;
	
	[Range(1,20)][Tooltip("For debug/cinematic use only - should be 5.5 by default")]
	public float distFromPlayer = 5.5f;
	
	/// <summary>
	/// Degrees per second scaled by the player's look sensitivity: 70 and 180 at sensitivity 1.
	/// </summary>
	private float pitchSpeed { get { return 70f * sensitivity;} }
	private float yawSpeed { get { return 180f * sensitivity;} }
	
	private const float startingPitch = 10f;
	private const float leashDelay = 3f;
	/// <summary>
	/// UpdateTransforms clamps pitch to this range in the default states; first-person mode uses
	/// -60 to 90 instead.
	/// </summary>
	private const float minPitch = -15f, maxPitch = 55f;
	private const float normalFOV = 50f;

	/// <summary>
	/// Assigned in Awake, and every static entry point dereferences it, so calling them before
	/// Awake throws a NullReferenceException.
	/// </summary>
	public static CamRig instance;
	/// <summary>
	/// Set by EnableCam; DoShake moves this camera.
	/// </summary>
	public static Camera activeCam;
	public static bool isActive { get { return instance.enabled; } }

	public static bool debugZoomable;
	public static bool gamePaused = false;
	public static bool canPause;
	public static float sensitivity;
	public static bool invertY;
	public static bool invertX;

	/// <summary>
	/// Refreshed every 2 seconds by MouseCheck. It raises the yaw cap tenfold and the targeting
	/// break-out threshold from 0.2 to 0.4.
	/// </summary>
	public static bool mouse;

	private Transform camPoint;
	private Camera cam;
	private Transform dofFocus;

	private CamEffects effects;

	public bool debugThis;

	private int defaultMask;
	private int noPlayerMask;
	
	/// <summary>
	/// Drives camPoint's height and distance; each state clamps or eases it separately.
	/// </summary>
	private float camPitch;
	/// <summary>
	/// Seconds spent in idle; reset by IdleInit.
	/// </summary>
	private float leashTimer;

	void Awake(){
		// Time.timeScale is global, and RunPause leaves it at float.Epsilon while paused, so it is
		// restored here.
		Time.timeScale = 1f;
		
		// Must come before ResetDofTarget and EnableCam, which reach this object through the
		// static instance.
		instance = this;

		camPoint = transform.FindChild("CamOffset/CamPoint");
		cam = GetComponentInChildren<Camera>();
		dofFocus = transform.FindChild("DofFocus");

		effects = new CamEffects(cam);
		sensitivity =PlayerPrefs.GetFloat("LookSensitivity", 1f);

		camPitch = startingPitch;

		ResetDofTarget();

		defaultMask = cam.cullingMask;
		// Same culling mask without the player layer; HidePlayer swaps it in during first person.
		noPlayerMask = defaultMask & ~LayerMask.GetMask("Entities/Player");

		EnableCam();
		IdleInit();
		Cursor.lockState = CursorLockMode.Locked;
	}

	void Start(){
		StartCoroutine(RunPause());
		// Removed again in OnDestroy so the static event does not keep calling a destroyed rig.
		ReInput.ControllerDisconnectedEvent += ControllerDisconnected;
		StartCoroutine(MouseCheck());
	}
	
	void OnDisable(){
		// Clears the static flag so a pause does not outlive this rig.
		gamePaused = false;
	}

	void OnDestroy(){
		ReInput.ControllerDisconnectedEvent -= ControllerDisconnected;
	}

	IEnumerator MouseCheck() {
		// Starts empty, so mouse stays false until a controller is reported; when none is
		// reported, the last name is kept.
		var activeInput = string.Empty;
		while(true){
			if (rewired.controllers.GetLastActiveController() != null) {
				activeInput = rewired.controllers.GetLastActiveController ().name;
			}
			switch (activeInput) {
			case "Keyboard":
			case "Mouse":
				mouse = true;
				break;
			default:
				mouse = false;
				break;
			}
			
			yield return new WaitForSeconds(2f);
		}
	}

	void Update(){
		// Target, zone, first-person and frozen are driven by coroutines or by UpdateTransforms,
		// so nothing runs for them here.
		switch (state){
			case States.idle: IdleUpdate(); break;
			case States.leash: LeashUpdate(); break;
			case States.control: ControlUpdate(); break;
			case States.target: break;
			case States.zone: break;
			case States.firstperson: break;
			case States.frozen: break;
		}
		
		// Targeting and lazy mode move the rig in their coroutines, and frozen keeps it in place.
		if (state!=States.target && state!=States.frozen && state!=States.lazy){
			MoveRig(Player.instance.pos);
		}
		
		// Runs after the rig has moved, so the clipping check uses this frame's camPoint.
		UpdateTransforms();
		UpdateFOV();
		UpdateClipping();
		
		if (Input.GetKeyDown(KeyCode.Backslash)){
			if (Cursor.lockState == CursorLockMode.None){
				Cursor.visible = false;
				Cursor.lockState = CursorLockMode.Locked;
			}else{
				Cursor.visible = true;
				Cursor.lockState = CursorLockMode.None;
			}
		}
	}

	//States

	void IdleInit(){
		if (debugThis){
			Debug.Log("IdleInit");
		}
		// Setting idle also ends the loops of DoTarget and DoFirstperson.
		state = States.idle;

		ResetDofTarget();

		leashTimer = 0f;
	}
	void IdleUpdate(){
		
		// Look input only counts while this camera is Camera.main.
		if (Camera.main == cam) {
			if (rewired.GetAxis ("CamX").AbsNonZero () || rewired.GetAxis ("CamY").AbsNonZero ()) {
				ControlInit ();
			}
		}
		
		// Once more than 3 seconds have passed in idle, the next frame with the player standing
		// still enters leash. While the player keeps moving, the timer keeps growing.
		if (leashTimer > leashDelay && Player.instance.rawSpeed <= 0f){
			LeashInit();
		}else{
			leashTimer += Time.deltaTime;
		}
	}
	
	void LeashInit(){
		if (debugThis){
			Debug.Log("LeashInit");
		}
		state = States.leash;
	}
	void LeashUpdate(){
		
		// Stick input takes over from leash at any time.
		if (rewired.GetAxis ("CamX").AbsNonZero () || rewired.GetAxis ("CamY").AbsNonZero ()) {
			ControlInit ();
		}

		if (Player.instance.rawSpeed <= 0f){
			return;
		}

		// The rig is left alone while it faces almost exactly against the player's facing.
		// Otherwise it yaws faster the larger the gap: at 90 degrees apart the multiplier is 0.5,
		// so 90 degrees per second at sensitivity 1.
		if (Vector3.Distance(fwd, -Player.instance.fwd) > 0.1f){
			YawRig(Player.instance.rot, Quaternion.Angle(rot, Player.instance.rot)/180f);
		}

		camPitch = camPitch.Step(startingPitch, 20f);
	}
	
	void ControlInit(){
		if (debugThis){
			Debug.Log("ControlInit");
		}
		state = States.control;
	}
	void ControlUpdate(){

		YawRigFromInput();
		PitchCamFromInput();
		
		// Returns to idle on the first frame both axes read zero, which also restarts the leash
		// countdown.
		if (rewired.GetAxis ("CamX").AbsZero () && rewired.GetAxis ("CamY").AbsZero ()) {
			IdleInit();
		}
	}

	void LazyInit(){
		if (debugThis){
			Debug.Log("LazyInit");
		}
		StartCoroutine(LazyUpdate());
	}
	IEnumerator LazyUpdate(){
		// The state is set inside the coroutine, and the loop ends when anything else changes it,
		// such as UnlazyCam.
		state = States.lazy;

		var moveVel = Vector3.zero;
		var yawVel = 0f;
		var pitch = camPitch;
		var pitchVel = 0f;
		
		while (state == States.lazy){

			// SmoothDamp with a 3-second smooth time makes the follow deliberately slow.
			pos = Vector3.SmoothDamp(pos, Player.instance.pos, ref moveVel, 3f);

			// Input adds to yawVel each frame and nothing reduces it, so the rig keeps turning at
			// the built-up rate after the stick is released.
			yawVel += rewired.GetAxis ("CamX") * (invertX?-1:1);
			transform.Rotate(0f, yawVel * Time.deltaTime, 0f);

			if (debugZoomable){
				distFromPlayer += Input.GetAxis("Mouse ScrollWheel") * -5f;
			}

			pitch += rewired.GetAxis ("CamY") * pitchSpeed * Time.deltaTime * (invertY?-1:1);
			// Input moves a target pitch, and camPitch eases toward it. UpdateTransforms skips
			// lazy mode, so the next line places camPoint itself.
			camPitch = Mathf.SmoothDamp(camPitch, pitch, ref pitchVel, 3f);
			camPoint.localPosition = new Vector3(0f, 2.1f + camPitch * 0.1f, -distFromPlayer - camPitch * 0.01f);

			yield return null;
		}
	}

	IEnumerator DoTarget(){
		if (debugThis){
			Debug.Log("Start Targeting");
		}
		state = States.target;

		var camMoved = false;

		// A player targeting itself counts as no target, and the camera then aligns with the
		// player's own facing.
		var hasTarget = Player.instance.target != Player.instance;
		var targetRot = hasTarget ? Quaternion.LookRotation(Flatten(Player.instance.target.pos - Player.instance.pos)) : Player.instance.rot;

		// First swings to the target direction at double yaw speed until within 1 degree, or until
		// the state changes.
		while (state == States.target && Quaternion.Angle(rot,targetRot) > 1f){
			YawRig(targetRot, 2f);
			yield return null;
		}

		while (state == States.target){

			if (Player.instance.target == null){
				break;
			}


			// The rig sits between the heads (a target with no head counts from its position), moved
			// a third of their distance toward the target but never more than 3 units.
			var targetHead = Player.instance.target.head ? Player.instance.target.head.pos : Player.instance.target.pos;
			// The rig position is at foot level, 1.6 below the head point UpdateTransforms looks
			// at. Example: heads 6 apart move it 2 toward the target; heads 12 apart are capped at
			// 3.
			MoveRig(Player.instance.head.pos + Vector3.down * 1.6f + (targetHead - Player.instance.head.pos).normalized * Mathf.Min((targetHead - Player.instance.head.pos).magnitude/3f, 3f));
			
			if (camMoved){
				
				YawRigFromInput();
				PitchCamFromInput();
				
			}else{
				if (Camera.main == cam){
					// Once the horizontal look input passes the threshold, the player keeps manual
					// control for the rest of this targeting. Until then, the rig re-aims at the
					// target each frame.
					if ( rewired.GetAxis ("CamX").AbsGreaterThan(mouse ? 0.4f : 0.2f)){
						camMoved = true;
					}
				}
				
				if (hasTarget){
					targetRot = Quaternion.LookRotation(Flatten(Player.instance.target.pos - Player.instance.pos));
					YawRig(targetRot, 1f);
				}
			}

			if (Player.instance.target && Player.instance.target.head){
				SetDofTarget(Player.instance.target.head.pos);
			}else if (Player.instance.target){
				SetDofTarget(Player.instance.target.pos);
			}

			yield return null;
		}

		// A state that took over while targeting (freeze, zone, first-person) is kept.
		if (state == States.target){
			IdleInit();
		}
	}
	
	/// <summary>
	/// Blends the camera from camPoint toward a zone pose, with t rising to 1 over about a second
	/// while the state is zone. After any state change t falls back, and the loop exits once t
	/// drops below 0.
	/// </summary>
	IEnumerator DoZoning(Transform zoneLine, int zoneDimensions, Transform zoneTarget, int zoneFOV){
		if (debugThis){
			Debug.Log("Start Zoning");
		}
		state = States.zone;

		var t = 0f;
		var zoneDest = Vector3.zero;
		
		// Mathf.Lerp and Vector3.Lerp clamp t, so a small overshoot past 1 has no effect.
		while (t>=0f){

			if (state == States.zone){
				if (t<1f){
					t += Time.deltaTime;
				}
			}else{
				t -= Time.deltaTime;
			}

			// 0 keeps the camera at zoneLine. 1 slides it along zoneLine's forward axis to the
			// target's projection. 2 moves it in the plane perpendicular to that axis. Any other
			// value keeps zoneDest unchanged, at its initial zero vector.
			switch (zoneDimensions){
				case 0: zoneDest = zoneLine.position; break;
				case 1: zoneDest = zoneLine.position + Vector3.Project(zoneTarget.position - zoneLine.position, zoneLine.forward); break;
				case 2: zoneDest = zoneLine.position + Vector3.ProjectOnPlane(zoneTarget.position - zoneLine.position, zoneLine.forward); break;
			}

			cam.fieldOfView = Mathf.Lerp(normalFOV, zoneFOV, t);
			SetDofTarget(Vector3.Lerp(dofFocus.position, zoneTarget.position, t));

			cam.transform.position = Vector3.Lerp(camPoint.position, zoneDest, t);

			// The look direction is blended only while the camera is more than 1 unit from the
			// target on the horizontal plane.
			if (Vector3.Distance(cam.transform.position.Flat(), zoneTarget.position.Flat()) > 1f){
				cam.transform.forward = Vector3.Slerp(camPoint.forward, zoneTarget.position - cam.transform.position, t);
			}

			yield return null;
		}

		cam.transform.localPosition = Vector3.zero;
		cam.transform.localRotation = Quaternion.identity;
		
		// Runs after the ramp-out and replaces whatever state was set meanwhile.
		IdleInit();
	}

	IEnumerator DoFirstperson(bool manual){
		if (debugThis){
			Debug.Log("Start Firstperson");
		}
		state = States.firstperson;

		var t = 0f;
		// t grows 5 times faster than time, so the move to eye height and 70 FOV takes about 0.2
		// seconds.
		while (t < 1f){
			cam.transform.position = Vector3.Lerp(camPoint.position, pos + Vector3.up * (Player.instance.head.pos.y - pos.y), t);
			cam.fieldOfView = Mathf.Lerp(normalFOV, 70f, t);
			t += Time.deltaTime * 5f;
			yield return null;
		}

		// The eye point is the rig position raised to the player's head height.
		cam.transform.position = pos + Vector3.up * (Player.instance.head.pos.y - pos.y);
		HidePlayer();
		
		while (state == States.firstperson){

			if (manual){
				// Only a manual first person can be left with Look or Crouch; otherwise
				// EndFirstperson or another state change ends it.
				if (rewired.GetButtonDown ("Look") || rewired.GetButtonDown ("Crouch")){
					IdleInit();
					break;
				}
			}

			cam.transform.position = pos + Vector3.up * (Player.instance.head.pos.y - pos.y);

			YawRigFromInput();
			PitchCamFromInput();

			camPitch = Mathf.Clamp (camPitch, -60f, 90f);

			cam.transform.localRotation = Quaternion.Euler(camPitch, 0f, 0f);

			// Focuses depth of field on whatever the camera center ray hits.
			if (Physics.Raycast(GetCamRay(), out hit)){
				SetDofTarget(hit.point);
			}

			yield return null;
		}

		// After leaving, the player is visible again. A manual exit also turns the player to the
		// rig's flat facing and sends it to its inactive state.
		ShowPlayer();
		
		if (manual){
			Player.instance.transform.forward = transform.forward.Flat();
			Player.instance.InactiveInit("idleTime?", 0.5f);
		}
	}
	
	//Transform & Effects Updaters

	void UpdateTransforms(){
		// Frozen aims camPoint at the player each frame; zone, first person and lazy place the
		// camera themselves.
		switch (state){
		case States.frozen:
			camPoint.LookAt(Player.instance.pos);
			break;
		case States.zone:
		case States.firstperson:
		case States.lazy:
			break;
		default:
			
			if (state == States.target && cam.enabled){
				// Scales the letterbox toward 1 while targeting with the camera on, and toward 2
				// otherwise, at 10 per second because startingPitch is used as the rate.
				uGUI.letterbox.trans2D.localScale = Vector3.MoveTowards(uGUI.letterbox.trans2D.localScale, Vector3.one, Time.deltaTime * startingPitch);
			}else{
				uGUI.letterbox.trans2D.localScale = Vector3.MoveTowards(uGUI.letterbox.trans2D.localScale, Vector3.one * 2f, Time.deltaTime * startingPitch);
			}

			camPitch = Mathf.Clamp (camPitch, minPitch, maxPitch);

			if (debugZoomable){
				distFromPlayer += Input.GetAxis("Mouse ScrollWheel") * -5f;
			}

			// At pitch 10 and distance 5.5, camPoint sits 3.1 up and 5.6 back; higher pitch raises
			// the camera and pulls it slightly farther back.
			camPoint.localPosition = new Vector3(0f, 2.1f + camPitch * 0.1f, -distFromPlayer - camPitch * 0.01f);
			camPoint.LookAt(pos + Vector3.up * 1.6f);
			// Eases any leftover local rotation from zone or first person back to none.
			cam.transform.localRotation = Quaternion.Slerp(cam.transform.localRotation, Quaternion.identity, Time.deltaTime * startingPitch);
			break;
		}
	}
	void MoveRig(Vector3 dest){
		// The step scales with the remaining gap, so each frame closes moveSpeed × deltaTime of
		// it: 10% per frame at 60 fps.
		pos = Vector3.MoveTowards(pos, dest, moveSpeed * Time.deltaTime * Vector3.Distance(pos,dest));
	}
	void YawRig(Quaternion dest, float speedMulti = 1){
		// RotateTowards caps each frame's turn at yawSpeed × deltaTime × multiplier degrees: 3
		// degrees at 60 fps and sensitivity 1.
		rot = Quaternion.RotateTowards(rot, dest, yawSpeed * Time.deltaTime * speedMulti);
	}
	void YawRigFromInput(){
		// Asks for a turn of input × yawSpeed × deltaTime. The cap is raised tenfold with a mouse,
		// so large mouse deltas are not cut to the stick's limit.
		YawRig (rot * Quaternion.Euler (Vector3.up * rewired.GetAxis ("CamX") * yawSpeed * Time.deltaTime * (invertX ? -1 : 1)), mouse ? 10 : 1);
	}
	void PitchCamFromInput(){
		camPitch += rewired.GetAxis ("CamY") * pitchSpeed * Time.deltaTime * (invertY?-1:1);
	}
	
	void UpdateFOV(){
		if (state == States.zone || state == States.frozen || state == States.firstperson){
			return;
		}
		// The states not excluded above pull the FOV back toward 50 after zoom changes.
		cam.fieldOfView = cam.fieldOfView.Step(normalFOV, 100f);
	}
	void UpdateClipping(){
		if (state == States.zone || state == States.frozen || state == States.firstperson){
			return;
		}

		// When level geometry lies between the player's head and camPoint, the camera moves at 20
		// units per second to 1 unit off the hit surface. When the view is clear, it returns to
		// camPoint.
		if (Physics.Linecast(Player.instance.head.pos, camPoint.position, out hit, LayerMask.GetMask("Level/LevelGeom"))){
			cam.transform.position = Vector3.MoveTowards(cam.transform.position, hit.point + hit.normal, Time.deltaTime * 20f);
		}else{
			cam.transform.localPosition = Vector3.MoveTowards(cam.transform.localPosition, Vector3.zero, Time.deltaTime * 20f);
		}
	}

	//Coroutines

	static IEnumerator DoShake(float timer, float intensity){
		// Uses unscaled time so shaking continues while paused. Intensity decays by (1 − dt) per
		// frame, and each frame adds a random offset up to 0.1 × intensity, which UpdateClipping
		// later pulls back.
		while (timer >= 0f){
			activeCam.transform.position += Random.onUnitSphere * intensity * 0.1f;
			timer -= Time.unscaledDeltaTime;
			intensity *= (1f - Time.unscaledDeltaTime);
			yield return null;
		}
	}
	
	IEnumerator RunPause(){
		
		// Index 0 is the unpaused snapshot and index 1 the paused one.
		var snapshots = new AudioMixerSnapshot[] {
			globalMixer.FindSnapshot("Unpaused"),
			globalMixer.FindSnapshot("Paused")
		};
		
		while (true){

			while (!gamePaused){
				// A pause needs canPause and a closed console. gamePaused can also be set from
				// outside, for example by ControllerDisconnected, and this loop picks that up.
				if (canPause && rewired.GetButtonDown("Pause") && !SolriVia.UConsole.activated){
					gamePaused = true;
				}
				yield return null;
			}

			Cursor.visible = true;
			Cursor.lockState = CursorLockMode.None;
			uGUI.menu.Open();
			Time.timeScale = float.Epsilon;
			// The paused mix applies at once, while unpausing fades back over 1 second.
			snapshots[1].TransitionTo(0f);
			
			while (gamePaused){
				// Opening the console also unpauses.
				if (rewired.GetButtonDown("Pause") || SolriVia.UConsole.activated){
					gamePaused = false;
				}
				yield return null;
			}

			Cursor.visible = false;
			Cursor.lockState = CursorLockMode.Locked;
			uGUI.menu.Close();
			Time.timeScale = 1f;
			snapshots[0].TransitionTo(1f);
			
			yield return null;
		}
	}

	void ControllerDisconnected(ControllerStatusChangedEventArgs args){
		if (debugThis){
			Debug.Log ("Controller " + args.name + " was disconnected.");
		}
		if (!gamePaused){
			// Pauses through the same flag RunPause watches, even when canPause is false.
			gamePaused = true;
		}
	}

	//Public Statics

	public static void BeginTargeting(){
		// Lazy mode ignores targeting requests.
		if (instance.state == States.lazy){
			return;
		}
		instance.StartCoroutine(instance.DoTarget());
	}
	public static void EndTargeting(){
		if (instance.state == States.lazy){
			return;
		}
		instance.IdleInit();
	}
	
	public static void BeginZoning(Transform zoneLine, int zoneDimensions, Transform zoneTarget, int fov){
		if (!zoneTarget){
			zoneTarget = Player.instance.transform;
		}
		instance.StartCoroutine(instance.DoZoning(zoneLine, zoneDimensions, zoneTarget, fov));
	}
	public static void EndZoning(){
		if (instance.state == States.zone){
			// Uses transition rather than idle, so DoZoning ramps out and then calls IdleInit
			// itself.
			instance.state = States.transition;
		}
	}
	
	public static void BeginFirstperson(bool manual){
		// Prevents a second first-person coroutine from starting while one runs.
		if (instance.state != States.firstperson){
			instance.StartCoroutine(instance.DoFirstperson(manual));
		}
	}
	
	public static void EndFirstperson(){
		if (instance.state == States.firstperson){
			instance.IdleInit();
		}
	}

	public static void FreezeCam(){
		// Frozen stops following and stops FOV and clipping updates; only UnfreezeCam, UndeathCam
		// or another entry point changes it.
		instance.state = States.frozen;
	}
	public static void UnfreezeCam(){
		if (instance.state == States.frozen){
			instance.IdleInit();
		}
	}
	
	public static void DeathCam(){
		instance.state = States.frozen;
		Curtain.CloseOverTime(3f);
	}
	public static void UndeathCam(){
		if (instance.state == States.frozen){
			instance.IdleInit();
		}
	}
	
	public static void LazyCam(){
		instance.LazyInit();
	}
	public static void UnlazyCam(){
		// Runs IdleInit regardless of the current state, ending any active mode.
		instance.IdleInit ();
	}
	
	public static Vector3 GetRigFwd(){
		return instance.fwd;
	}
	public static Quaternion GetRigOrientation(){
		return instance.rot;
	}
	public static Quaternion GetCamOrientation(){
		return instance.cam.transform.rotation;
	}
	public static Ray GetCamRay(){
		return new Ray(instance.cam.transform.position, instance.cam.transform.forward);
	}

	public static void Shake(float duration, float intensity){
		instance.StartCoroutine(DoShake(duration, intensity));
	}
	
	private static void SetDofTarget(Vector3 t){
		// Sets a world position; ResetDofTarget returns the focus to the rig's origin.
		instance.dofFocus.position = t;
	}
	private static void ResetDofTarget(){
		instance.dofFocus.localPosition = Vector3.zero;
	}
	
	public static void EnableCam(){
		canPause = true;
		instance.cam.enabled = true;
		activeCam = instance.cam;
	}
	
	public static void DisableCam(){
		// activeCam still points at this camera afterward.
		canPause = false;
		instance.cam.enabled = false;
	}
	
	public static void ShowPlayer(){
		instance.cam.cullingMask = instance.defaultMask;
	}
	public static void HidePlayer(){
		instance.cam.cullingMask = instance.noPlayerMask;
	}

	public static void SetVerticalInversion(bool setTo){
		if (instance && instance.debugThis){
			Debug.Log("InvertCam set to " + setTo);
		}
		invertY = setTo;
		PlayerPrefs.SetInt ("InvertCam", setTo ? 1 : 0);
	}

	public static void SetHorizontalInversion(bool setTo){
		if (instance && instance.debugThis){
			Debug.Log("InvertCam set to " + setTo);
		}
		invertX = setTo;
		PlayerPrefs.SetInt ("InvertCamHori", setTo ? 1 : 0);
	}

	public static void ToggleBloom(){
		// Flips the stored flag, where a missing key counts as on: stored 1 gives false.
		ToggleBloom (PlayerPrefs.GetInt ("BloomEnabled", 1)==0);
	}
	public static void ToggleBloom(bool setTo){
		PlayerPrefs.SetInt ("BloomEnabled", setTo ? 1 : 0);
		if (instance){
			instance.effects.Refresh ();
			if (instance.debugThis){
				Debug.Log("Bloom set to " + setTo);
			}
		}
	}
	public static void ToggleDOF(){
		ToggleDOF (PlayerPrefs.GetInt ("DofEnabled", 1)==0);
	}
	public static void ToggleDOF(bool setTo){
		PlayerPrefs.SetInt ("DofEnabled", setTo ? 1 : 0);
		if (instance){
			instance.effects.Refresh ();
			if (instance.debugThis){
				Debug.Log("DepthOfField set to " + setTo);
			}
		}
	}
	public static void ToggleAA(){
		ToggleAA (PlayerPrefs.GetInt ("AAEnabled", 1)==0);
	}
	public static void ToggleAA(bool setTo){
		PlayerPrefs.SetInt ("AAEnabled", setTo ? 1 : 0);
		if (instance){
			instance.effects.Refresh ();
			if (instance.debugThis){
				Debug.Log("AntiAliasing set to " + setTo);
			}
		}
	}
	public static void ToggleLightShafts(){
		ToggleLightShafts (PlayerPrefs.GetInt ("LightShaftsEnabled", 1)==0);
	}
	public static void ToggleLightShafts(bool setTo){
		if (instance && instance.debugThis){
			Debug.Log("LightShafts set to " + setTo);
		}
		// Light shafts are switched through a static flag, not through CamEffects.
		LightShaftController.on = setTo;
		PlayerPrefs.SetInt ("LightShaftsEnabled", setTo ? 1 : 0);
	}

	//Classes

	public class CamEffects{
		/// <summary>
		/// Effects missing from the camera are null and are skipped by Refresh.
		/// </summary>
		private readonly SENaturalBloomAndDirtyLens bloom;
		private readonly DepthOfField dof;
		private readonly Antialiasing aa;
		
		public CamEffects(Component cam){
			bloom = cam.GetComponent<SENaturalBloomAndDirtyLens>();
			dof = cam.GetComponent<DepthOfField>();
			aa = cam.GetComponent<Antialiasing>();
			Refresh();
		}
		
		/// <summary>
		/// Reapplies the stored flags; a missing key counts as enabled.
		/// </summary>
		public void Refresh(){
			if (bloom){
				bloom.enabled = PlayerPrefs.GetInt("BloomEnabled", 1) == 1;
			}
			if (dof){
				dof.enabled = PlayerPrefs.GetInt("DofEnabled", 1) == 1;
			}
			if (aa){
				aa.enabled = PlayerPrefs.GetInt("AAEnabled", 1) == 1;
			}
		}
	}
}
