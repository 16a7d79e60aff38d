using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The main menu scene's objects, blank: the menu canvas with its panels and buttons, the options with their
/// widgets, the saves panel with its slot, the curtain, the music and the event system.
/// </summary>
public static class MainMenuScene
{
	/// <summary>
	/// Scene name other code can load this scene by; it must match the scene's name in the build.
	/// </summary>
	public const string Name = "MainMenu";

	/// <summary>
	/// Objects are built before MainMenuManager is added, so every reference it takes already
	/// exists.
	/// </summary>
	public static void Build()
	{
		Make.Object<EventSystem>(null, "EventSystem");
		AudioSource music = Make.Object<AudioSource>(null, "MenuMusic");

		// Every menu panel, the curtain and the options hang under this one canvas, which also
		// ends up holding MainMenuManager.
		Transform canvas = Make.Object(null, "MainMenuCanvas", typeof(CanvasScaler)).transform;
		Make.Object(canvas, "Curtain", typeof(Curtain), typeof(Image));
		GameObject pressAny = Make.Object(canvas, "PressAny");
		GameObject menuPanel = Make.Object(canvas, "MainMenuPanel");
		Make.Object<Button>(menuPanel.transform, "But_NewStory");
		Make.Object<Button>(menuPanel.transform, "But_ContinueStory");
		Make.Object<Button>(menuPanel.transform, "But_Options");
		// On the main menu the options carry their own Animator.
		GameObject settings = Options(canvas, true);
		GameObject saves = Make.Object(canvas, "LoadSavesPanel");
		// The save slot is a UISaveFile with a Text child named "Label" nested under the saves
		// panel.
		Make.Object<Text>(Make.Object<UISaveFile>(saves.transform, "SaveFile").transform, "Label");

		MainMenuManager menu = canvas.gameObject.AddComponent<MainMenuManager>();
		menu.menuMusic = music;
		menu.pressAny = pressAny;
		menu.menuOptions = menuPanel;
		menu.settingsPanel = settings;
		// This is read from the OptionsManager that Options adds, so it must come after Options
		// returns. It is the options' "Gameplay" button.
		menu.settingsFirstSelected = settings.GetComponent<OptionsManager>().firstSelected;
		menu.loadSavesPanel = saves;
	}

	/// <summary>
	/// The options: the OptionsManager (with its own animator on the main menu) and the audio, gameplay and graphics
	/// options managers, with their panels and the widgets those read, each widget wired to its manager's handler.
	/// </summary>
	public static GameObject Options(Transform parent, bool ownAnimator)
	{
		// Root of the options. The four managers are added here as components, and the panels and
		// buttons are its children.
		GameObject root = Make.Object(parent, "Options");
		Transform subMenu = Make.Object(root.transform, "OptionsSubMenu").transform;
		Make.Object(root.transform, "Button-Back", typeof(Button));
		Transform panels = Make.Object(root.transform, "OptionsPanels").transform;

		Transform gameplayPanel = Make.Object(panels, "GameplayPanel").transform;
		GameplayOptionsManager gameplay = root.AddComponent<GameplayOptionsManager>();
		gameplay.invertVertical = Make.Object<Toggle>(gameplayPanel, "InvertVertical");
		gameplay.invertVertical.onValueChanged.AddListener(gameplay.ToggleInvertVertCam);
		gameplay.invertHorizontal = Make.Object<Toggle>(gameplayPanel, "InvertHorizontal");
		gameplay.invertHorizontal.onValueChanged.AddListener(gameplay.ToggleInvertHoriCam);
		gameplay.showHealthBars = Make.Object<Toggle>(gameplayPanel, "ShowHealthBars");
		// isOn is set before the listener is added, because Unity's Toggle raises onValueChanged
		// when isOn changes. This way the default does not call ToggleShowHealthBars.
		gameplay.showHealthBars.isOn = true;
		gameplay.showHealthBars.onValueChanged.AddListener(gameplay.ToggleShowHealthBars);
		// These two sliders are only wired to handlers. The manager keeps no field for them.
		Make.Object<Slider>(gameplayPanel, "LookSensitivity").onValueChanged.AddListener(gameplay.AdjustLookSensitivity);
		Make.Object<Slider>(gameplayPanel, "GUIScale").onValueChanged.AddListener(gameplay.GUI_AdjustGUIScale);

		Transform graphicsPanel = Make.Object(panels, "GraphicsPanel").transform;
		GraphicsOptionsManager graphics = root.AddComponent<GraphicsOptionsManager>();
		// The object name doubles as the GraphicsOptionsManager field it fills, so it must match
		// that field exactly.
		Toggle(graphics, graphicsPanel, "fullscreenToggle", graphics.ToggleFullscreen);
		Toggle(graphics, graphicsPanel, "bloomToggle", graphics.UI_ToggleBloom);
		Toggle(graphics, graphicsPanel, "aaToggle", graphics.UI_ToggleAA);
		Toggle(graphics, graphicsPanel, "lightShaftsToggle", graphics.UI_ToggleLightShafts);
		Toggle(graphics, graphicsPanel, "dofToggle", graphics.UI_ToggleDOF);
		Toggle(graphics, graphicsPanel, "vsyncToggle", graphics.UI_ToggleVsync);
		Dropdown(graphics, graphicsPanel, "qualDropdown", graphics.SetQualityLevel);
		Dropdown(graphics, graphicsPanel, "resDropdown", graphics.SetResolutionIndex);
		Dropdown(graphics, graphicsPanel, "hzDropdown", graphics.SetRefreshRate);

		Transform audioPanel = Make.Object(panels, "AudioPanel").transform;
		AudioOptionsManager audio = root.AddComponent<AudioOptionsManager>();
		audio.globalMixer = Assets.mixer;
		audio.masterSlider = Make.Object<Slider>(audioPanel, "MasterVol");
		audio.masterSlider.onValueChanged.AddListener(audio.SliderChangeCallbackMaster);
		audio.soundSlider = Make.Object<Slider>(audioPanel, "SoundVol");
		audio.soundSlider.onValueChanged.AddListener(audio.SliderChangeCallbackSound);
		audio.musicSlider = Make.Object<Slider>(audioPanel, "MusicVol");
		audio.musicSlider.onValueChanged.AddListener(audio.SliderChangeCallbackMusic);

		// OptionsManager is added after the audio, gameplay and graphics managers on the same
		// root.
		OptionsManager options = root.AddComponent<OptionsManager>();
		if (ownAnimator)
			root.AddComponent<Animator>();
		options.firstSelected = Make.Object(subMenu, "Gameplay", typeof(Button));
		Make.Object(subMenu, "Graphics", typeof(Button));
		Make.Object(subMenu, "Audio", typeof(Button));
		return root;
	}

	/// <summary>A toggle for a graphics option, wired to its handler.</summary>
	static void Toggle(GraphicsOptionsManager graphics, Transform panel, string field, System.Action handler)
	{
		Toggle toggle = Make.Object<Toggle>(panel, field);
		// The graphics handlers take no argument, so the toggle's new value is dropped.
		toggle.onValueChanged.AddListener(value => handler());
		// Fills the manager field whose name matches the object name.
		Make.Field(graphics, field, toggle);
	}

	/// <summary>
	/// A dropdown for a graphics option. The handler gets the selected index.
	/// </summary>
	static void Dropdown(GraphicsOptionsManager graphics, Transform panel, string field, UnityEngine.Events.UnityAction<int> handler)
	{
		Dropdown dropdown = Make.Object<Dropdown>(panel, field);
		dropdown.onValueChanged.AddListener(handler);
		Make.Field(graphics, field, dropdown);
	}
}
