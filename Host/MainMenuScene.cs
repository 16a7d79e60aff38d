using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The main menu scene's objects, blank: the menu canvas with its panels and buttons, the options with their
/// widgets, the saves panel with its slot, the curtain, the music and the event system.
/// </summary>
public static class MainMenuScene
{
	public const string Name = "MainMenu";

	public static void Build()
	{
		Make.Object<EventSystem>(null, "EventSystem");
		AudioSource music = Make.Object<AudioSource>(null, "MenuMusic");

		Transform canvas = Make.Object(null, "MainMenuCanvas", typeof(CanvasScaler)).transform;
		Make.Object(canvas, "Curtain", typeof(Curtain), typeof(Image));
		MainMenuManager menu = canvas.gameObject.AddComponent<MainMenuManager>();
		menu.menuMusic = music;
		menu.pressAny = Make.Object(canvas, "PressAny");
		menu.menuOptions = Make.Object(canvas, "MainMenuPanel");
		Make.Object<Button>(menu.menuOptions.transform, "But_NewStory");
		Make.Object<Button>(menu.menuOptions.transform, "But_ContinueStory");
		Make.Object<Button>(menu.menuOptions.transform, "But_Options");

		menu.settingsPanel = Options(canvas, true);
		menu.settingsFirstSelected = menu.settingsPanel.transform.FindChild("OptionsSubMenu").gameObject;

		menu.loadSavesPanel = Make.Object(canvas, "LoadSavesPanel");
		Transform slot = Make.Object<UISaveFile>(menu.loadSavesPanel.transform, "SaveFile").transform;
		Make.Object<Text>(slot, "Label");
	}

	/// <summary>
	/// The options: the OptionsManager (with its own animator on the main menu) and its panels, each with the
	/// widgets its options manager reads.
	/// </summary>
	public static GameObject Options(Transform parent, bool ownAnimator)
	{
		GameObject options = Make.Object(parent, "Options", typeof(OptionsManager));
		if (ownAnimator)
			options.AddComponent<Animator>();
		Make.Object(options.transform, "OptionsSubMenu");
		Make.Object(options.transform, "Button-Back", typeof(Button));
		Transform panels = Make.Object(options.transform, "OptionsPanels").transform;

		Transform gameplayPanel = Make.Object(panels, "GameplayPanel").transform;
		GameplayOptionsManager gameplay = gameplayPanel.gameObject.AddComponent<GameplayOptionsManager>();
		gameplay.invertVertical = Make.Object<Toggle>(gameplayPanel, "InvertVertical");
		gameplay.invertHorizontal = Make.Object<Toggle>(gameplayPanel, "InvertHorizontal");
		gameplay.showHealthBars = Make.Object<Toggle>(gameplayPanel, "ShowHealthBars");

		Transform graphicsPanel = Make.Object(panels, "GraphicsPanel").transform;
		GraphicsOptionsManager graphics = graphicsPanel.gameObject.AddComponent<GraphicsOptionsManager>();
		foreach (string toggle in new[] { "fullscreenToggle", "bloomToggle", "aaToggle", "lightShaftsToggle", "dofToggle", "vsyncToggle" })
			Make.Field(graphics, toggle, Make.Object<Toggle>(graphicsPanel, toggle));
		foreach (string dropdown in new[] { "qualDropdown", "resDropdown", "hzDropdown" })
			Make.Field(graphics, dropdown, Make.Object<Dropdown>(graphicsPanel, dropdown));

		Transform audioPanel = Make.Object(panels, "AudioPanel").transform;
		AudioOptionsManager audio = audioPanel.gameObject.AddComponent<AudioOptionsManager>();
		audio.globalMixer = Assets.mixer;
		audio.masterSlider = Make.Object<Slider>(audioPanel, "MasterVol");
		audio.soundSlider = Make.Object<Slider>(audioPanel, "SoundVol");
		audio.musicSlider = Make.Object<Slider>(audioPanel, "MusicVol");
		return options;
	}
}
