/*
 * - Main Menu logic for navigating and transitting from menu to whatever
 *      panel the player chooses
*/

#region Imports
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
#endregion

/// <summary>
/// Drives the splash screen, the main menu buttons, the saves and settings panels and scene loads.
/// </summary>
public class MainMenuManager : WardenBehaviour
{
    #region Properties

    //Name of the panels on the main menu. The different overall panels
    public GameObject pressAny, menuOptions, settingsPanel, loadSavesPanel;

    // What we start selecting when we open these fucks
    public GameObject settingsFirstSelected;

    //Sound for entering the thing
    public AudioSource menuMusic;

    //Use these to navigate between overall panels
    Button newStoryButton, continueStoryButton, optionsButton;

    public Trap onGameStartTrap;

    //Timing vars
    bool splash;

    /// <summary>
    /// Wraps the EventSystem so controller navigation starts on a chosen button.
    /// </summary>
    static GameObject selection {
        get { return EventSystem.current.currentSelectedGameObject; }
        set { EventSystem.current.SetSelectedGameObject(value); }
    }
    #endregion

    #region Death Methods
    //Run on scene loading
    public void Start()
    {
        //Force Unpause
        Time.timeScale = 1;

        //Unlock Cursor
        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;

        //Open the curtain fresh when the main menu opens
        Curtain.OpenOverTime(3f);

        //Components
        newStoryButton = transform.FindChild("MainMenuPanel/But_NewStory").GetComponent<Button>();
        continueStoryButton = transform.FindChild("MainMenuPanel/But_ContinueStory").GetComponent<Button>();
        optionsButton = transform.FindChild("MainMenuPanel/But_Options").GetComponent<Button>();

        //Check SaveSystem and see if user has a savefile? Dirty but works
        continueStoryButton.interactable = SaveSystem.instance.SaveFilesExist();
        //hide settings panel if no options
        optionsButton.interactable = (settingsPanel) ? true : false;
        
        //Start splash screen
        splash = true;
        pressAny.SetActive(true);
        menuOptions.SetActive(false);
        if(settingsPanel) settingsPanel.SetActive(false);
        if(loadSavesPanel) loadSavesPanel.SetActive(false);
    }//end of Start()

    // INPUTS
    void Update()
    {
        //if were on the splash and press any key we want to go to menu options
        if (splash && Input.anyKeyDown && Time.timeSinceLevelLoad > 1)
        {
            //first selection should be story
            

            pressAny.SetActive(false);
            //set the menu panel to active
            menuOptions.SetActive(true);
            //we are no longer splashing
            splash = false;

            // Select the right default option
            if (continueStoryButton.interactable)
            {
                selection = continueStoryButton.gameObject;
            }
            else
            {
                selection = newStoryButton.gameObject;
            }
            
        }
        else if ( (settingsPanel && settingsPanel.activeSelf) || (loadSavesPanel && loadSavesPanel.activeSelf) ) {
            // The Crouch action works as back while a submenu is open.
            if (rewired.GetButtonDown("Crouch")) {
                ReturnToMainMenu();
            }
        }
    }//end of Update()
    #endregion

    #region Private Methods

    //coroutine that simoultaneously loads a scene and does the blend out thing
    //-----------
    IEnumerator FadeLoadScene(string scene)
    {
        //load the level we are going to
        AsyncOperation async = SceneManager.LoadSceneAsync(scene);
        //but dont turn it on YET!!
        async.allowSceneActivation = false;

        //do the music and screen fade
        StartCoroutine(FadeMusic());
        menuOptions.SetActive(false);
        Curtain.CloseOverTime(1.9f);

        //wait
        yield return new WaitForSeconds(2);

        //Now switch to that loaded level
        async.allowSceneActivation = true;
    }//end of FadeLoadScene
    //-----------

    //-------------------------------------
    //coroutine that fades away the music
    IEnumerator FadeMusic()
    {
        // MoveTowards stops at 0, which still passes >= 0, so the loop keeps running until the
        // scene changes.
        while(menuMusic.volume >= 0)
        {
            // At 0.5 per second a volume of 1 reaches silence in 2 seconds, matching the scene
            // wait.
            menuMusic.volume = Mathf.MoveTowards(menuMusic.volume, 0, Time.deltaTime * 0.5f);
            yield return null;
        }
    }//end of FadeMusic
    //-------------------------------------

    #endregion

    #region UI Functions
    //NOT SURE WHY THESE SO MANY FUNCTIONS INSTEAD OF JUST PRESETTING THE SCENE#
    //-------------------------------------
    //doing a bit of modularity here.  this isnt necessary, but we may want more complicated setstart behavior
    public void MainMenuNewStoryPressed()
    {
        //clear player stats
        Player.ResetStats();

        //do trap thingy if it exists
        if (onGameStartTrap) onGameStartTrap.Activate();

        //swaparoo scene
        StartCoroutine(FadeLoadScene("007-intro-cinematic"));
    }
    //-------------------------------------
    public void MainMenuContinueStoryPressed()
    {
        // Xbox One loads the latest save straight away; other platforms show the saves list.
        switch ( Application.platform ) {
            // on console, just immediately load last save game
            case RuntimePlatform.XboxOne:
                SaveSystem.instance.LoadSingleSave();
                break;

            default:
                OpenSavesPanel();
                break;
        }
    }

    void OpenSavesPanel() {
        if(menuOptions) menuOptions.SetActive(false);
        if(settingsPanel) settingsPanel.SetActive(false);
        if(loadSavesPanel) loadSavesPanel.SetActive(true);

        // The delay gives the save file entries time to appear before one is selected.
        Invoke("DelayedSaveFileSelect", 0.1f);
    }

    void DelayedSaveFileSelect()
    {
        UISaveFile newDefault = GetComponentInChildren<UISaveFile>();
        if(newDefault) selection = newDefault.gameObject;
    }
    //-------------------------------------
    public void MainMenuArenaPressed()
    {
        //start the module's default scene
        StartCoroutine(FadeLoadScene("ArenaScene"));
    }
    //-------------------------------------
    public void MainMenuOptionsPressed()
    {
        //turn off the main menu
        if(menuOptions) menuOptions.SetActive(false);

        //turn on the options menu
        if(settingsPanel) settingsPanel.SetActive(true);
        if(loadSavesPanel) loadSavesPanel.SetActive(false);

        //select the first one
        if(settingsFirstSelected)
			selection = settingsFirstSelected;
    }
    //-------------------------------------
    public void MainMenuBackPressed() 
    {
        ReturnToMainMenu();
    }

    void ReturnToMainMenu() {
        GameObject newDefault;

        // Panel state is read before the panels are switched, so focus returns to the button that
        // opened the submenu.
        if ( loadSavesPanel && loadSavesPanel.activeSelf ) { // if from save files panel
            newDefault = continueStoryButton.gameObject;

        } else if ( settingsPanel && settingsPanel.activeSelf ) { // if from settings panel
            newDefault = optionsButton.gameObject;

        } else if ( continueStoryButton.interactable ) { // if no submenus open
            newDefault = continueStoryButton.gameObject;

        } else { // if no save available
            newDefault = newStoryButton.gameObject;
        }
        
        if (menuOptions) menuOptions.SetActive(true);
        if (settingsPanel) settingsPanel.SetActive(false);
        if (loadSavesPanel) loadSavesPanel.SetActive(false);

        selection = newDefault;
    }
    //-------------------------------------
    public void MainMenuCreditsPressed()
    {
        StartCoroutine(FadeLoadScene("006-credits-screen"));
    }
    //-------------------------------------
    public void MainMenuExitPressed()
    {
        Application.Quit();
    }

    public void OpenIssueTracker () {
        Application.OpenURL("https://tracker.example/warden/issues");
    }
    #endregion
}
