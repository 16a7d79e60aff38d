using UnityEngine;

/// <summary>
/// The pause menu. Its OptionsManager child shows the options in it at once (no animator here): the menu's
/// handlers open the options' panels, and Back steps out of a panel, then out of the options.
/// </summary>
public class PauseMenuManager : MonoBehaviour
{
	enum Depth { menu, options, panel }

	Depth depth;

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

	public void GUI_Back()
	{
		if (depth == Depth.panel)
			GUI_ShowOptions();
		else
		{
			options.ResetMenu();
			depth = Depth.menu;
		}
	}

	OptionsManager OpenPanel()
	{
		GUI_ShowOptions();
		depth = Depth.panel;
		return options;
	}
}
