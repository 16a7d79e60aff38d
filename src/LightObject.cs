/*
 * A lightable trap keyed by a hash of its position and scene name. Start lights it if startLit is
 * set or its id is already in the save, otherwise puts it out. Ignite and Extinguish switch its
 * effects, ambient zone and trapsOnLight, and add or remove the id in the saved set. Lights marked
 * important are kept in static lists by OnEnable and OnDisable, and the lit count feeds an
 * achievement stat.
 */
using UnityEngine;
using System.Collections.Generic;
using SolriVia;

[SelectionBase]
public class LightObject : Trap
{
	[Tooltip("This brazier will auto-light on level load")]
	public bool startLit;
	[Tooltip("Important light objects are tracked in a scene list, so a flag can be raised when they're all lit")]
	public bool important;
	[Tooltip("When the player gets out of range of a Soapbox it sets itself to inactive, this bool stops this.")]
	public bool dontCull;

	public Trap[] trapsOnLight;
	
	public GameObject ppContainer;
	GenericUseTrigger gut;
	AmbientLightZone alz;
	/// <summary>
	/// Zero until Start computes it. Two lights at the same printed position in one scene get the
	/// same id.
	/// </summary>
	protected int uid;

	#region Important lightobj tracking
	/// <summary>
	/// Shared by every instance in the running game; entries come and go with OnEnable and
	/// OnDisable.
	/// </summary>
	static readonly List<LightObject> sceneImportantLOs = new List<LightObject>();
	static readonly List<LightObject> sceneImportantLit = new List<LightObject>();

	public static int numImportant { get { return sceneImportantLOs.Count; } }
	public static int numImportantLit { get { return sceneImportantLit.Count; } }
	#endregion

	void OnEnable()
	{
		if (important)
		{
			// OnEnable runs before Start, so on the first enable uid is still 0 and the lit check
			// is skipped; Start's Ignite adds the entry instead.
			sceneImportantLOs.Add(this);
			// Once Start has set the uid, a light enabled again counts as lit again if it is.
			if (uid != 0 && SaveSystem.state.activatedLightObjects.Contains(uid))
				sceneImportantLit.Add(this);
		}
	}

	void OnDisable()
	{
		if (important)
		{
			sceneImportantLOs.Remove(this);
			sceneImportantLit.Remove(this);
		}
	}

	// Should probably do this on awake... Ah well.
	protected virtual void Start()
	{
		uid = Animator.StringToHash(transform.position.ToString() + WardenSceneManager.sceneName);

		gut = GetComponent<GenericUseTrigger>();

		// Ignite also re-adds the uid to the save and activates trapsOnLight, so a light restored
		// from the save re-triggers its traps.
		if (startLit || SaveSystem.state.activatedLightObjects.Contains(uid))
		{
			Ignite();
		}
		else
		{
			Extinguish();
		}

		if (!dontCull)
		{
			StartCoroutine(CullSoapbox(20f));
		}
	}

	public override void Activate()
	{
		if (sound)
			sound.Play("Ignite");

		Ignite();

		// Only objects whose name contains "Campfire" add to the campfire stat.
		if (name.Contains("Campfire"))
		{
			CheevoManager.IncrementStat(eStats.campfiresLighted);
		}
	}
	
	public override void Deactivate()
	{
		Extinguish();
	}

	// Virtual for override when fucking about with campfires
	protected virtual void Ignite()
	{
		if (ppContainer)
			ppContainer.SetActive(true);

		if (sound && sound.enabled)
			sound.Play("Crackling");

		if(alz)
			alz.InfluencerOn();

		if (gut)
			gut.gameObject.SetActive(false);

		// The Contains check stops a second Ignite, such as Start followed by Activate, from
		// counting the light twice.
		if (important && !sceneImportantLit.Contains(this))
		{
			sceneImportantLit.Add(this);
			CheevoManager.SetStat(eStats.HighestLightedBranziers, numImportantLit);
		}

		foreach (Trap t in trapsOnLight)
			t.Activate();

		// Guarded so the saved list holds each uid once.
		if (!SaveSystem.state.activatedLightObjects.Contains(uid))
		{
			SaveSystem.state.activatedLightObjects.Add(uid);
		}
	}

	void Extinguish()
	{
		if (sound)
			sound.Stop("Crackling");

		if (alz)
			alz.InfluencerOff();

		if (important)
		{
			sceneImportantLit.Remove(this);
		}
		
		// Only traps that are active and enabled get Deactivate.
		foreach (Trap t in trapsOnLight)
			if (t.isActiveAndEnabled)
				t.Deactivate();

		SaveSystem.state.activatedLightObjects.Remove(uid);
	}

	/// <summary>
	/// alz stays null until registered here, and Ignite and Extinguish skip it while it is null.
	/// </summary>
	public void RegisterAmbientZone(AmbientLightZone a)
	{
		alz = a;
	}
}
