using UnityEngine;

/// <summary>
/// The pause menu. Its OptionsManager child shows the options in it at once (no animator here): the menu's
/// handlers open the options' panels or the lore page, and Back steps out of a panel, then out of the options or
/// the lore page, which closing the menu leaves too.
/// </summary>
public class PauseMenuManager : MonoBehaviour
{
	enum Depth { menu, options, panel }

	Depth depth;

	[Tooltip("The lore page the menu opens")]
	public LoreMenuManager lore;

	OptionsManager options
	{
		get { return GetComponentInChildren<OptionsManager>(); }
	}

	public void GUI_ShowOptions_Gameplay()
	{
		OpenPanel().SMB_ShowGameplay();
	}

	public void GUI_ShowOptions_Graphics()
	{
		OpenPanel().SMB_ShowGraphics();
	}

	public void GUI_ShowOptions_Audio()
	{
		OpenPanel().SMB_ShowAudio();
	}

	/// <summary>Shows the options' list of panels.</summary>
	public void GUI_ShowOptions()
	{
		options.ResetMenu();
		options.SMB_ShowOptions();
		depth = Depth.options;
	}

	/// <summary>Shows the lore page, listing the lore logs found, none of them shown yet.</summary>
	public void GUI_ShowLore()
	{
		lore.panel.Show();
		lore.ClearLog();
		GUI_LoreLog.ListAll(lore);
	}

	public void GUI_Back()
	{
		if (depth == Depth.panel)
			GUI_ShowOptions();
		else
		{
			options.ResetMenu();
			lore.panel.Hide();
			depth = Depth.menu;
		}
	}

	void OnDisable()
	{
		if (lore)
			lore.panel.InstantHide();
	}

	OptionsManager OpenPanel()
	{
		GUI_ShowOptions();
		depth = Depth.panel;
		return options;
	}
}
