/*
 * Takes over the view with this object's camera for a timed cutscene, optionally moving it along
 * one path and aiming it at a target object that rides a second path. Activate, or Awake when
 * playOnAwake is set, starts Play. Play fades in, hides the game GUI, swaps the rig camera for
 * this one and makes the player inactive. It waits duration seconds or until skipped, fades out,
 * and then runs WrapUp. WrapUp restores the ambient colours, activates trapsOnEnd, and gives
 * control back only when nothing in that list is another cutscene or convo.
 */
using System.Collections;
using System.Collections.Generic;
using SolriVia;
using UnityEngine;
using UnityEngine.Serialization;

/// <summary>Cutscene handler that moves a camera along a prescribed path.</summary>
[RequireComponent(typeof(Camera))]
public class CutsceneCameraTween : Trap
{
	[Header("Tweens")]
	public SollaTo moveTween;
	public SollaTo lookTween;
	[FormerlySerializedAs ("trapsOnFinish")]
	[Tooltip("If another CutCamTween or a Convo is in this list, gameplay will not resume after this cutscene.")]
	public Trap[] trapsOnEnd;
	[Tooltip("(Optional) Force play a Warden animation when the cutscene begins")]
	public string wardenPlayAnim;

	[Header("Cutscene Parameters")]
	[Range(1,30)]
	public float duration = 4f;
	[Range(0,5)]
	[Tooltip("Set to 0 for no fade.")]
	public float fadeInTime = 1f;
	[Range(0,5)]
	[Tooltip("Set to 0 for no fade.")]
	public float fadeOutTime = 1f;
	public bool skippable = true;
	[Tooltip("Should the player be activated again after this event? Will auto-lower if one of the trapsOnEnd is a convo or cutscene.")]
	public bool resumeGameplay = true;
	public bool playOnAwake;
	[Tooltip("Should the ambient light change during this cutscene?")]
	[Header("Ambient Effects Control")]
	public bool changeLight;
	[Tooltip("Should the ambient fog change during this cutscene?")]
	public bool changeFog;
	public Color ambLight;
	public Color ambFog;

	Color oldAmbLight;
	Color oldAmbFog;

	Camera cam;
	CamRig.CamEffects effects;

	public static bool cutsceneRunning;

	void Awake ()
	{
		cam = GetComponent<Camera>();
		effects = new CamRig.CamEffects(cam);

		if (playOnAwake)
			StartCoroutine("Play");
		else
		{
			cam.depth = -10;
			cam.enabled = false;
		}

		// Puts the camera at the start of the move path and faces it at the start of the look
		// path, so its first rendered frame already matches the tween's start.
		if (moveTween) pos = moveTween.firstPathPoint.position;
		if (lookTween) transform.LookAt(lookTween.firstPathPoint.position);
	}

	public override void Activate ()
	{
		base.Activate();

		StartCoroutine(Play());
	}

	IEnumerator Play ()
	{
		// Start fade
		if (fadeInTime > 0)
		{
			Curtain.OpenOverTime(fadeInTime);
		}

		// Force GUI and player states
		WardenBehaviour.uGUI.gameGUI.Hide();
		effects.Refresh();
		cam.enabled = true;
		cam.depth = 10;
		CamRig.DisableCam();
		CamRig.activeCam = cam;
		cutsceneRunning = true;

		// Start tween(s)
		if (moveTween)
		{
			moveTween.MoveTo(gameObject);
		}
		GameObject lookTarget = null;
		if (lookTween)
		{
			lookTarget = new GameObject("_" + name + "Tween_LookTarget");
			lookTarget.transform.position = lookTween.firstPathPoint.position;
			lookTween.MoveTo(lookTarget);
		}
		if (wardenPlayAnim != string.Empty)
		{
			Player.instance.InactiveInit("animState?", wardenPlayAnim);
		}
		else
		{
			Player.instance.InactiveInit();
		}
		Player.instance.targetable = false;

		// Saves the current ambient colours on every run. WrapUp writes them back only when the
		// matching change flag is set.
		oldAmbLight = AmbientLightController.lightColour;
		oldAmbFog = AmbientLightController.fogColour;

		if (changeLight) AmbientLightController.SetLight(ambLight);
		if (changeFog) AmbientLightController.SetFog(ambFog);

		// Waiting
		float t = 0f;
		while (t < 1f)
		{
			// t is normalised against duration. With duration 4, t rises by about 0.25 per second
			// and the loop ends after about 4 seconds.
			t += Time.deltaTime / duration;
			if (lookTarget) transform.LookAt(lookTarget.transform);
			// Skipping with Jump is ignored for the first tenth of the cutscene, e.g. 0.4 seconds
			// when duration is 4.
			if (t > 0.1f && skippable && WardenBehaviour.rewired.GetButtonDown("Jump")) break;
			yield return null;
		}

		// End fade
		if (fadeOutTime > 0f)
		{
			Curtain.CloseOverTime(fadeOutTime);
			// Counts down the fade-out in real seconds, keeping the camera aimed at the look
			// target until the curtain has closed.
			t = fadeOutTime;
			while (t > 0f)
			{
				t -= Time.deltaTime;
				if (lookTarget) transform.LookAt(lookTarget.transform);
				yield return null;
			}
		}

		if (lookTarget) Destroy(lookTarget);

		// Conclusion
		WrapUp();
	}

	void WrapUp ()
	{
		if (changeLight) AmbientLightController.SetLight(oldAmbLight);
		if (changeFog) AmbientLightController.SetFog(oldAmbFog);

		// Activate succesive events
		foreach (Trap trap in trapsOnEnd)
		{
			trap.Activate();
			// This writes the field itself, so once such a trap is found, gameplay is not resumed
			// on this run or on any later run of this component.
			if (trap is CutsceneCameraTween || trap is Convo) resumeGameplay = false;
		}

		// Resume gameplay
		if (resumeGameplay)
		{
			Player.instance.InactiveInit("animState?", "Default(MegaBlendTree)", "idleTime?", 0.1f);
			Player.instance.targetable = true;
			WardenBehaviour.uGUI.gameGUI.Show();
			CamRig.EnableCam();
		}

		// A curtain closed by the fade-out is reopened over one second whether or not gameplay
		// resumes.
		if (fadeOutTime > 0f)
		{
			Curtain.OpenOverTime(1f);
		}

		cam.enabled = false;
		cutsceneRunning = false;
	}
}
