using UnityEngine;
using TMPro;

/// <summary>
/// An entry of the lore menu's list of lore logs: one for each log in the save, showing its title; choosing it shows
/// the log on the lore page.
/// </summary>
public class GUI_LoreLog : MonoBehaviour
{
	LoreLog log;

	/// <summary>Lists the save's lore logs on the page, an entry each made from its prefab, in place of those listed before.</summary>
	public static void ListAll(LoreMenuManager page)
	{
		foreach (GUI_LoreLog listed in page.GetComponentsInChildren<GUI_LoreLog>(true))
			Destroy(listed.gameObject);
		foreach (LoreLog saved in SaveSystem.state.loreLogs)
		{
			GUI_LoreLog entry = Instantiate(page.loreGUIPrefab);
			entry.transform.SetParent(page.transform, false);
			entry.log = saved;
			entry.GetComponentInChildren<TextMeshProUGUI>().text = saved.title;
		}
	}

	/// <summary>Shows this entry's log (the entry's button).</summary>
	public void GUI_ShowLog()
	{
		LoreMenuManager.DisplayLoreLog(log);
	}
}
