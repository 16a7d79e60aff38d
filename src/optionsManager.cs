/*
 * - Handles anything relating to the user settings overall, 
 *      generating the UI (or tabs) and so forth
*/

#region Imports
using UnityEngine;
using UnityEngine.EventSystems;
#endregion

/// <summary>
/// Switches options panels through PauseMenuManager when one is a parent, otherwise through this
/// object's animator.
/// </summary>
public class OptionsManager : WardenBehaviour
{

    #region Properties
    //Default to select when we open up the panel
    public GameObject firstSelected;

    //Panels to navigate between all the different options
    //We keep these as panels so we can display them all within the same window
    [HideInInspector] public UGUIManager.Panel optionsMenu, gameplayPanel, graphicsPanel, audioPanel, backButton;
    PauseMenuManager menu;

    public bool debugThis = false;
    #endregion

    #region Death Methods
    void Awake()
    {
        optionsMenu = new UGUIManager.Panel("OptionsSubMenu", transform);
        gameplayPanel = new UGUIManager.Panel("OptionsPanels/GameplayPanel", transform);
        graphicsPanel = new UGUIManager.Panel("OptionsPanels/GraphicsPanel", transform);
        audioPanel = new UGUIManager.Panel("OptionsPanels/AudioPanel", transform);
        backButton = new UGUIManager.Panel("Button-Back", transform);
        // Start looks up the parent menu again, so a changed hierarchy is picked up before first
        // use.
        menu = GetComponentInParent<PauseMenuManager>();
    }
    void Start()
    {
        menu = GetComponentInParent<PauseMenuManager>();

        //If we're in the pause menu we disable our animator because we want the panel to show up instantly
		if(menu && anim) anim.enabled = false;
        //Otherwise if we're in the main menu and we DONT have our animator then you goofed and screwed up the build of the scene.
		if(!menu && !anim)
			Debug.LogError("OptionsManager requires either being a child of a PauseMenuManager or it's own animator (using the OptionsController controller)", this);

        //Make sure everything's hidden when we start the scene
        ResetMenu();
    }
    // Use this to reset the GUI visibilities when we leave the Pause Menu
    void OnDisable()
    {
        // Hides everything whenever the menu is turned off, so it reopens in a known state.
        ResetMenu();
    }
    #endregion

    #region Public Methods
    public void ResetMenu()
    {
        //RESET GUI SEGMENTS
        gameplayPanel.InstantHide();
        graphicsPanel.InstantHide();
        audioPanel.InstantHide();
        optionsMenu.InstantHide();
        backButton.InstantHide();
    }
    #endregion

    #region Private/Proxy Methods
    static GameObject selection {
        get { return EventSystem.current.currentSelectedGameObject; }
        set { EventSystem.current.SetSelectedGameObject(value); }
    }
    #endregion

    #region UI Functions
    // OPTIONS SUBMENU
    // Show Options panel from Animation
    public void SMB_ShowOptions()
    {
        // Called from animation events, so timing follows the animator.
        optionsMenu.Show();
        backButton.Show();

        //select the first one. Also solves the problem when you just spammed back when
        //you were in a submenu and it would put you behind the options menu.  Now if 
        //you J/O spam back you'll see that problem resolved
        selection = firstSelected;
    }
    // Hide Options panel from Animation
    public void SMB_HideOptions()
    {
        optionsMenu.Hide();
        backButton.Hide();
    }
    // CLOSE THIS MENU FROM UI
    public void GUI_Back()
    {
        if (menu) menu.GUI_Back();
        else Debug.LogError("On the main menu the Options Back button should be targeting MainMenuManaged.BackPressed!");
    }

    // GAMEPLAY OPTIONS
    // Start to show GameplayOptions from UI INPUT
    public void GUI_ShowOptions_Gameplay()
    {
        if (menu)
			menu.GUI_ShowOptions_Gameplay();
		else anim.SetTrigger( "OpGameplay" );
	}
			
    // Show the gameplay panel from Animation
    public void SMB_ShowGameplay()
    {
        gameplayPanel.Show();
    }
    // Hide the gameplay panel from Animation
    public void SMB_HideGameplay()
    {
        if(!menu)
            anim.ResetTrigger("OpGameplay");

        gameplayPanel.Hide();
    }

    // GRAPHICS OPTIONS
    // Start to showGraphics from UI INPUT
    public void GUI_ShowOptions_Graphics()
    {
        if (menu) menu.GUI_ShowOptions_Graphics();
        else anim.SetTrigger("OpGraphics");
    }
    // Proceed to showGraphics from Animation
    // Hide (and remove) all other GUI elements.
    // but keep the OptionPanel visible and back button
    public void SMB_ShowGraphics()
    {
        //show this panel
        graphicsPanel.Show();
    }
    // Once hyde from Animation
    public void SMB_HideGraphics()
    {
        if(!menu)
            anim.ResetTrigger("OpGraphics");

        graphicsPanel.Hide();
    }

    // AUDIO OPTIONS
    // Start to create Audio elements from UI INPUT
    public void GUI_ShowOptions_Audio()
    {
        if (menu) menu.GUI_ShowOptions_Audio();
        else anim.SetTrigger("OpAudio");
    }
    // Proceed to showing Audio elements from Animation
    // Hide (and remove) all other GUI elements.
    // but keep the OptionPanel visible and back button
    public void SMB_ShowAudio()
    {
        //show this panel
        audioPanel.Show();
    }
    // Once hyde from Animation
    public void SMB_HideAudio()
    {
        if(!menu)
            anim.ResetTrigger("OpAudio");

        audioPanel.Hide();
    }
    #endregion
}
