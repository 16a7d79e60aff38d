using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A save slot in the main menu's saves panel. Each time the panel opens, the slot placed in it reads the saves back,
/// shows the first and copies itself beside it for each of the others; choosing a slot (LoadThisSave) loads its save.
/// </summary>
public class UISaveFile : MonoBehaviour
{
	static bool populating;

	internal GameSave save;
	bool isCopy;

	void OnEnable()
	{
		if (populating || isCopy)
			return;
		populating = true;
		try
		{
			foreach (UISaveFile slot in transform.parent.GetComponentsInChildren<UISaveFile>(true))
				if (slot.isCopy)
					Destroy(slot.gameObject);
			List<GameSave> saves = SaveSystem.instance.ReadAllSaves() ?? new List<GameSave>();
			Show(saves.Count > 0 ? saves[0] : null);
			for (int i = 1; i < saves.Count; i++)
			{
				UISaveFile copy = Instantiate(this);
				copy.transform.SetParent(transform.parent, false);
				copy.isCopy = true;
				copy.Show(saves[i]);
			}
		}
		finally
		{
			populating = false;
		}
	}

	void Show(GameSave shown)
	{
		save = shown;
		Text label = GetComponentInChildren<Text>();
		if (label)
			label.text = shown == null ? "" : shown.saveDate + " " + shown.saveTime + "  " + shown.playtime;
	}

	/// <summary>Loads this slot's save: the player is restored from it at its last campfire.</summary>
	public void LoadThisSave()
	{
		if (save == null)
			return;
		SaveSystem.LoadSave(save);
		Player.loadSave = true;
		WardenSceneManager.LoadScene(save.lastCampfireScene);
	}
}
