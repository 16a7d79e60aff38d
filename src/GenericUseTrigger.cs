using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A use prompt: while the player stands in its trigger (tagged Zones/GenericUse) the Use button fires its traps.
/// It works only for the forms named in worksForWardens ("Any" for all), as the player's form changes.
/// </summary>
public class GenericUseTrigger : TrapTrigger
{
	static readonly List<GenericUseTrigger> triggers = new List<GenericUseTrigger>();

	[Tooltip("The forms this works for, by name, or Any")]
	public string worksForWardens = "Any";
	[Tooltip("The prompt's words, localized; a phrase asset, when set, is used instead")]
	public string guiButtonPhrase = "Use";
	public TextAsset buttonPhraseAsset;
	[Tooltip("Put the weapon away before using")]
	public bool sheatheWeapon;
	[Tooltip("Show the mote counter while the player is in reach")]
	public bool showMotes;
	[Tooltip("Only works while the player carries a lit torch")]
	public bool requireTorch;

	void OnEnable()
	{
		triggers.Add(this);
		Refresh();
	}

	void OnDisable()
	{
		triggers.Remove(this);
		Release();
	}

	/// <summary>Makes the player let go of this trigger, which no longer works.</summary>
	void Release()
	{
		if (Player.instance)
			Player.instance.ReleaseGenericUseObject(this);
	}

	/// <summary>The player used it: its traps fire.</summary>
	public void Trigger()
	{
		ActivateTraps();
	}

	/// <summary>Switches each trigger's collider on or off for the player's current form.</summary>
	public static void RefreshWorksForWardens()
	{
		foreach (GenericUseTrigger trigger in triggers)
			trigger.Refresh();
	}

	/// <summary>Switches this trigger's collider on or off for the player's current form.</summary>
	void Refresh()
	{
		if (!Player.instance)
			return;
		bool works = worksForWardens.Contains("Any") || worksForWardens.Contains(Player.instance.wardenForm.ToString());
		foreach (Collider collider in GetComponents<Collider>())
			if (collider.isTrigger)
				collider.enabled = works;
		if (!works)
			Release();
	}
}
