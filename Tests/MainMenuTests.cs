/*
 * Plays the main menu scene through its splash, buttons, save list, submenus and option panels,
 * and also the pause menu's options inside a level. Menu and Shown look objects up by name on
 * every call. GameObject.Find returns only active objects, so Shown reports what is displayed.
 * Most tests call PassSplash after loading the scene before they use the menu.
 */
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The main menu scene's splash, its buttons, its submenus and its option panels.</summary>
public class MainMenuTests : GameTest
{
	static MainMenuManager Menu
	{
		get { return GameObject.Find("MainMenuCanvas").GetComponent<MainMenuManager>(); }
	}

	static GameObject Selected
	{
		get { return EventSystem.current.currentSelectedGameObject; }
	}

	static bool Shown(string name)
	{
		return GameObject.Find(name) != null;
	}

	/// <summary>Writes a save as the game does once a load point is set.</summary>
	static void WriteSave()
	{
		// The load point is set so that the continue test sees a readable save in the data path's
		// Saves folder.
		SaveSystem.state = new GameSave();
		SaveSystem.state.lastCampfireScene = "01-0-IntroSequence";
		SaveSystem.instance.WriteSave();
	}

	/// <summary>Passes the splash as the player does: a key a little after the scene's first second.</summary>
	static void PassSplash()
	{
		Engine.RunFor(1f);
		Engine.PressKey(KeyCode.P);
		Engine.Run(1);
	}

	[Fact]
	public void SplashIgnoresKeysForASecondThenOpensTheMenuOnNewStory()
	{
		// Time scale and cursor are put into other states first, so the asserts show the menu
		// scene restoring them on load.
		Time.timeScale = 0.1f;
		Cursor.lockState = CursorLockMode.Locked;
		Cursor.visible = false;

		LoadScene(MainMenuScene.Name);
		// This key is pressed inside the first second, so the splash must stay.
		Engine.PressKey(KeyCode.P);
		Engine.Run(1);

		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(CursorLockMode.None, Cursor.lockState);
		Assert.True(Cursor.visible);
		Assert.True(Shown("PressAny"));
		Assert.False(Shown("MainMenuPanel") || Shown("Options") || Shown("LoadSavesPanel"));

		PassSplash();
		Assert.False(Shown("PressAny"));
		Assert.True(Shown("MainMenuPanel"));
		Assert.False(GameObject.Find("But_ContinueStory").GetComponent<Button>().interactable);
		Assert.True(GameObject.Find("But_Options").GetComponent<Button>().interactable);
		Assert.Equal("But_NewStory", Selected.name);
		// Two seconds lets the curtain open fully once the menu has appeared.
		Engine.RunFor(2f);
		Assert.Equal(0f, GameObject.Find("Curtain").GetComponent<Image>().color.a);
	}

	[Fact]
	public void ContinueOpensTheSavesAndCrouchStepsBackFromEachSubmenu()
	{
		WriteSave();
		LoadScene(MainMenuScene.Name);
		PassSplash();
		Assert.True(GameObject.Find("But_ContinueStory").GetComponent<Button>().interactable);
		Assert.Equal("But_ContinueStory", Selected.name);

		// 0.15 s lets the saves panel replace the main panel and take the selection.
		Menu.MainMenuContinueStoryPressed();
		Engine.RunFor(0.15f);
		Assert.True(Shown("LoadSavesPanel"));
		Assert.False(Shown("MainMenuPanel"));
		Assert.Equal("SaveFile", Selected.name);
		// Crouch acts as back in each submenu and returns the selection to the button that opened
		// it.
		Rewired.HostInput.Press("Crouch");
		Engine.Run(2);
		Assert.False(Shown("LoadSavesPanel"));
		Assert.True(Shown("MainMenuPanel"));
		Assert.Equal("But_ContinueStory", Selected.name);

		Menu.MainMenuOptionsPressed();
		Assert.True(Shown("Options"));
		Assert.False(Shown("MainMenuPanel"));
		Assert.Equal("Gameplay", Selected.name);
		Rewired.HostInput.Press("Crouch");
		Engine.Run(2);
		Assert.False(Shown("Options"));
		Assert.Equal("But_Options", Selected.name);

		Menu.MainMenuBackPressed();
		Assert.Equal("But_ContinueStory", Selected.name);

		// With settingsPanel cleared, Crouch from the saves panel is still expected to bring back
		// the main panel.
		Menu.settingsPanel = null;
		Menu.MainMenuContinueStoryPressed();
		Rewired.HostInput.Press("Crouch");
		Engine.Run(2);
		Assert.True(Shown("MainMenuPanel"));
	}

	[Fact]
	public void OnlyReadableSavesOfThisVersionEnableContinue()
	{
		WriteSave();
		string saves = Path.Combine(dataPath, "Saves");
		string save = Directory.GetFiles(saves)[0];
		// The written save is left only as a .bak copy and under another .sav name, and a third
		// .sav holds text that isn't a save; none of them is expected to enable continue.
		File.Copy(save, Path.Combine(saves, "1-456.bak"));
		File.Move(save, Path.Combine(saves, "0-456.sav"));
		File.WriteAllText(Path.Combine(saves, "1-123.sav"), "not a save");

		LoadScene(MainMenuScene.Name);
		PassSplash();

		Assert.False(GameObject.Find("But_ContinueStory").GetComponent<Button>().interactable);
		Assert.Equal("But_NewStory", Selected.name);
		// The unreadable file is expected to be reported in an error that names it.
		Assert.Contains(Engine.errors, e => e.Contains("1-123.sav"));
	}

	[Fact]
	public void NewStoryResetsStatsFiresItsTrapAndLoadsTheIntroAfterTwoSeconds()
	{
		LoadScene(MainMenuScene.Name);
		GameObject intro = null;
		Engine.Build(() =>
		{
			intro = new GameObject("IntroProps");
			intro.SetActive(false);
			SetObjectsActiveTrap trap = Make<SetObjectsActiveTrap>("OnGameStart");
			trap.objectsOn = new[] { intro };
			trap.objectsOff = new GameObject[0];
			Menu.onGameStartTrap = trap;
		});
		PassSplash();
		// Motes and spawn point are set to non-default values, so the asserts show New Story
		// resetting both.
		Player.motes = 250;
		Player.spawnPoint = "Campfire_Marsh";
		AudioSource music = GameObject.Find("MenuMusic").GetComponent<AudioSource>();

		Menu.MainMenuNewStoryPressed();
		Assert.Equal(0, Player.motes);
		Assert.Equal(string.Empty, Player.spawnPoint);
		Assert.True(intro.activeSelf);
		Assert.False(Shown("MainMenuPanel"));
		// At 1 s the music is about half volume. At 1.95 s the curtain is fully closed but the
		// scene is unchanged, and at 2.05 s the intro cinematic has loaded.
		Engine.RunFor(1f);
		Assert.InRange(music.volume, 0.45f, 0.55f);
		Engine.RunFor(0.95f);
		Assert.Equal(1f, GameObject.Find("Curtain").GetComponent<Image>().color.a);
		Assert.Equal(MainMenuScene.Name, SceneManager.GetActiveScene().name);
		Engine.RunFor(0.1f);

		Assert.Equal("007-intro-cinematic", SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void CreditsArenaQuitAndTrackerButtons()
	{
		LoadScene(MainMenuScene.Name);
		PassSplash();

		Menu.MainMenuCreditsPressed();
		// 2.05 s covers the same two-second delay before the scene loads.
		Engine.RunFor(2.05f);
		Assert.Equal("006-credits-screen", SceneManager.GetActiveScene().name);

		LoadScene(MainMenuScene.Name);
		PassSplash();
		Menu.MainMenuArenaPressed();
		Engine.RunFor(2.05f);
		Assert.Equal("ArenaScene", SceneManager.GetActiveScene().name);

		LoadScene(MainMenuScene.Name);
		// Both calls are checked through what Engine records.
		Menu.OpenIssueTracker();
		Menu.MainMenuExitPressed();
		Assert.Equal(new[] { "https://tracker.example/warden/issues" }, Engine.openedUrls);
		Assert.True(Engine.quitRequested);
	}

	[Fact]
	public void OptionPanelsSwitchThroughTheAnimatorAndHideWhenTheOptionsClose()
	{
		LoadScene(MainMenuScene.Name);
		PassSplash();
		Menu.MainMenuOptionsPressed();
		OptionsManager options = GameObject.Find("Options").GetComponent<OptionsManager>();
		Animator anim = options.GetComponent<Animator>();
		// Panels switch only on the SMB_ messages sent here. The GUI_ calls only set an animator
		// trigger and clear the one set before, as the asserts show.
		options.SendMessage("SMB_ShowOptions");
		Assert.True(Shown("OptionsSubMenu") && Shown("Button-Back"));
		Assert.False(Shown("GameplayPanel") || Shown("GraphicsPanel") || Shown("AudioPanel"));

		options.GUI_ShowOptions_Gameplay();
		Assert.True(anim.IsTriggerSet("OpGameplay"));
		options.SendMessage("SMB_HideOptions");
		options.SendMessage("SMB_ShowGameplay");
		Assert.False(Shown("OptionsSubMenu") || Shown("Button-Back"));
		Assert.True(Shown("GameplayPanel"));

		options.GUI_ShowOptions_Graphics();
		options.SendMessage("SMB_HideGameplay");
		options.SendMessage("SMB_ShowGraphics");
		Assert.False(anim.IsTriggerSet("OpGameplay"));
		Assert.True(anim.IsTriggerSet("OpGraphics"));
		Assert.False(Shown("GameplayPanel"));
		Assert.True(Shown("GraphicsPanel"));

		options.GUI_ShowOptions_Audio();
		options.SendMessage("SMB_HideGraphics");
		options.SendMessage("SMB_ShowAudio");
		Assert.False(anim.IsTriggerSet("OpGraphics"));
		Assert.True(anim.IsTriggerSet("OpAudio"));
		Assert.True(Shown("AudioPanel") && !Shown("GraphicsPanel"));

		// Closing and reopening the options is expected to show none of the panels.
		Menu.MainMenuBackPressed();
		Menu.MainMenuOptionsPressed();
		Assert.False(Shown("AudioPanel") || Shown("OptionsSubMenu"));
	}

	[Fact]
	public void InGameTheOptionsPanelsOpenAtOnceThroughThePauseMenu()
	{
		LoadScene("01-0-IntroSequence");
		Engine.Run(1);
		Assert.False(Shown("PauseMenu"));
		UGUIManager.instance.menu.Open();
		OptionsManager options = GameObject.Find("HUD/PauseMenu/Options").GetComponent<OptionsManager>();

		// In the pause menu a panel shows at once. Each GUI_Back closes one level: the panel
		// first, then the submenu.
		options.GUI_ShowOptions_Audio();
		Assert.True(Shown("AudioPanel") && Shown("OptionsSubMenu"));
		options.GUI_Back();
		Assert.False(Shown("AudioPanel"));
		Assert.True(Shown("OptionsSubMenu"));
		options.GUI_Back();

		Assert.False(Shown("OptionsSubMenu") || Shown("Button-Back"));
	}
}
