/*
 * Checks that the options screens apply each setting at once and that the setting comes back after
 * a restart. Each test reads the defaults after a restart, then changes settings through the
 * option managers' own callbacks. It asserts the effect on the mixer, camera, HUD, quality level
 * and screen, restarts again, and asserts that the same values are read back from PlayerPrefs. A
 * scene must be loaded before OpenInGame, because the pause menu that holds the panels lives in
 * the scene.
 */
using SolriVia;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Xunit;

/// <summary>Audio, gameplay and graphics options applied, and kept in PlayerPrefs across a restart.</summary>
public class OptionsTests : GameTest
{
	/// <summary>
	/// Scene used by the in-game tests; its HUD carries the pause menu with the options panels.
	/// </summary>
	const string Level = "01-0-IntroSequence";

	/// <summary>Starts the program again: a fresh engine (PlayerPrefs read again from the file), fresh statics, the scene loaded.</summary>
	static void Restart(string scene)
	{
		Engine.Reset();
		// Each static is set to a value the saved options will replace, such as sensitivity 0
		// where the default loads as 1. An assert after the restart therefore proves the value was
		// read back and not left over from before.
		Assets.mixer.values.Clear();
		JukeboxCombatMusicHandler.musicVolMax = 0f;
		CamRig.sensitivity = 0f;
		CamRig.invertX = CamRig.invertY = false;
		HealthBar.showHealthBars = true;
		LightShaftController.on = false;
		// The scene loads last, so it starts from the statics just reset.
		LoadScene(scene);
	}

	/// <summary>Opens an options panel as the pause menu's button does; returns its options manager.</summary>
	static T OpenInGame<T>(string panel) where T : Component
	{
		UGUIManager.instance.menu.Open();
		// Sends the same message the pause menu's button sends, so the panel opens by its normal
		// path. The one frame that follows lets it become active before its components are read.
		GameObject.Find("HUD/PauseMenu/Options").GetComponent<OptionsManager>().SendMessage("GUI_ShowOptions_" + panel);
		Engine.Run(1);
		return GameObject.Find("HUD/PauseMenu/Options").GetComponent<T>();
	}

	static T Widget<T>(Component options, string name) where T : Component
	{
		// Looks only under GraphicsPanel, so it serves the graphics manager's widgets.
		return options.transform.FindChild("OptionsPanels/GraphicsPanel/" + name).GetComponent<T>();
	}

	[Fact]
	public void AudioVolumesGoToTheMixerAndAreKept()
	{
		Restart(MainMenuScene.Name);
		// A fresh start holds 0 for both volumes.
		Assert.Equal(0f, Assets.mixer.values["MasterVol"]);
		Assert.Equal(0f, Assets.mixer.values["MusicVol"]);
		GameObject.Find("MainMenuCanvas").GetComponent<MainMenuManager>().MainMenuOptionsPressed();
		OptionsManager options = GameObject.Find("Options").GetComponent<OptionsManager>();
		// The audio panel is shown the way the main menu does it: the show call, then the
		// SMB_ShowAudio message.
		options.GUI_ShowOptions_Audio();
		options.SendMessage("SMB_ShowAudio");
		AudioOptionsManager audio = options.GetComponent<AudioOptionsManager>();

		audio.SliderChangeCallbackMaster(-10f);
		audio.SliderChangeCallbackSound(-20f);
		audio.SliderChangeCallbackMusic(-30f);
		Assert.Equal(-10f, Assets.mixer.values["MasterVol"]);
		Assert.Equal(-20f, Assets.mixer.values["SoundVol"]);
		Assert.Equal(-30f, Assets.mixer.values["MusicVol"]);
		// The combat music's maximum follows the music slider, -30 here, not the master or sound
		// volume.
		Assert.Equal(-30f, JukeboxCombatMusicHandler.musicVolMax);
		Restart(MainMenuScene.Name);

		Assert.Equal(-10f, Assets.mixer.values["MasterVol"]);
		Assert.Equal(-20f, Assets.mixer.values["SoundVol"]);
		Assert.Equal(-30f, Assets.mixer.values["MusicVol"]);
		Assert.Equal(-30f, JukeboxCombatMusicHandler.musicVolMax);
		// After the restart the slider itself shows the kept value, not only the mixer.
		Assert.Equal(-30f, GameObject.Find("MainMenuCanvas").transform.FindChild("Options/OptionsPanels/AudioPanel/MusicVol").GetComponent<Slider>().value);
	}

	[Fact]
	public void GameplayOptionsSetTheCameraHealthBarsAndHudScaleAndAreKept()
	{
		Restart(Level);
		GameplayOptionsManager gameplay = OpenInGame<GameplayOptionsManager>("Gameplay");
		Assert.Equal(1f, CamRig.sensitivity);
		Assert.False(CamRig.invertY || CamRig.invertX);
		Assert.True(gameplay.showHealthBars.isOn);
		Assert.Equal(0.9f, UGUIManager.instance.scaler.scaleFactor);

		gameplay.AdjustLookSensitivity(2.5f);
		gameplay.ToggleInvertVertCam(true);
		gameplay.ToggleInvertHoriCam(true);
		gameplay.ToggleShowHealthBars(false);
		// A GUI scale of 12 gives a scale factor of 1.2; the default factor 0.9 corresponds to 9
		// on the same scale.
		gameplay.GUI_AdjustGUIScale(12f);
		Assert.Equal(2.5f, CamRig.sensitivity);
		Assert.True(CamRig.invertY && CamRig.invertX);
		Assert.False(HealthBar.showHealthBars);
		Assert.Equal(1.2f, UGUIManager.instance.scaler.scaleFactor);
		Restart(Level);
		// Sensitivity and health bars are checked before the panel opens, so loading the scene
		// alone must apply them.
		Assert.Equal(2.5f, CamRig.sensitivity);
		Assert.False(HealthBar.showHealthBars);
		gameplay = OpenInGame<GameplayOptionsManager>("Gameplay");

		Assert.True(CamRig.invertY && CamRig.invertX);
		Assert.True(gameplay.invertVertical.isOn && gameplay.invertHorizontal.isOn);
		Assert.False(gameplay.showHealthBars.isOn);
		Assert.Equal(1.2f, UGUIManager.instance.scaler.scaleFactor);
	}

	[Fact]
	public void GraphicsOptionsIgnoreTheFirstSecondThenSwitchEffectsAndScreenAndAreKept()
	{
		Restart(Level);
		GraphicsOptionsManager graphics = OpenInGame<GraphicsOptionsManager>("Graphics");
		Camera cam = Camera.main;
		Assert.True(cam.GetComponent<SENaturalBloomAndDirtyLens>().enabled && cam.GetComponent<DepthOfField>().enabled && cam.GetComponent<Antialiasing>().enabled);
		Assert.False(LightShaftController.on);
		Assert.False(Widget<Toggle>(graphics, "lightShaftsToggle").isOn);
		// Six quality levels, with the last one, index 5, selected by default.
		Assert.Equal(6, Widget<Dropdown>(graphics, "qualDropdown").options.Count);
		Assert.Equal(5, Widget<Dropdown>(graphics, "qualDropdown").value);
		Assert.Equal(30, Widget<Dropdown>(graphics, "resDropdown").value);
		Assert.Equal(5, Widget<Dropdown>(graphics, "hzDropdown").options.Count);

		// Changes made within the first second after the panel opens are ignored: bloom stays
		// enabled and quality stays at 5.
		graphics.UI_ToggleBloom();
		graphics.SetQualityLevel(1);
		Assert.True(cam.GetComponent<SENaturalBloomAndDirtyLens>().enabled);
		Assert.Equal(5, QualitySettings.GetQualityLevel());
		// Once a second has passed, the same calls take effect.
		Engine.RunFor(1f);
		graphics.UI_ToggleBloom();
		graphics.UI_ToggleDOF();
		graphics.UI_ToggleAA();
		graphics.UI_ToggleLightShafts();
		// Vsync flips with each call: on, off, then on again, and that last state is what is kept.
		graphics.UI_ToggleVsync();
		Assert.Equal(1, QualitySettings.vSyncCount);
		graphics.UI_ToggleVsync();
		Assert.Equal(0, QualitySettings.vSyncCount);
		graphics.UI_ToggleVsync();
		graphics.SetQualityLevel(1);
		// Refresh index 2 and resolution index 15 give "1280 x 720 @ 144Hz" in the assert below,
		// and fullscreen flips from on to off.
		graphics.SetRefreshRate(2);
		graphics.SetResolutionIndex(15);
		graphics.ToggleFullscreen();
		Assert.False(cam.GetComponent<SENaturalBloomAndDirtyLens>().enabled || cam.GetComponent<DepthOfField>().enabled || cam.GetComponent<Antialiasing>().enabled);
		Assert.True(LightShaftController.on);
		Assert.Equal(1, QualitySettings.GetQualityLevel());
		Assert.Equal("1280 x 720 @ 144Hz", Screen.currentResolution.ToString());
		Assert.False(Screen.fullScreen);
		Restart(Level);
		cam = Camera.main;
		// The camera effects are already off right after load, before the panel opens.
		Assert.False(cam.GetComponent<SENaturalBloomAndDirtyLens>().enabled || cam.GetComponent<DepthOfField>().enabled || cam.GetComponent<Antialiasing>().enabled);
		graphics = OpenInGame<GraphicsOptionsManager>("Graphics");

		Assert.True(LightShaftController.on);
		Assert.False(Widget<Toggle>(graphics, "bloomToggle").isOn || Widget<Toggle>(graphics, "dofToggle").isOn || Widget<Toggle>(graphics, "aaToggle").isOn);
		Assert.True(Widget<Toggle>(graphics, "lightShaftsToggle").isOn && Widget<Toggle>(graphics, "vsyncToggle").isOn);
		// The refresh dropdown reopens at the chosen index 2.
		Assert.Equal(2, Widget<Dropdown>(graphics, "hzDropdown").value);
	}

	[Fact]
	public void GraphicsOptionsApplyTheVsyncToggleAndKeepAWindowSizeMissingFromTheList()
	{
		// A width of 1000 is not in the resolution list, so this checks that picking a refresh
		// rate keeps that window size.
		Engine.screenWidth = 1000;
		LoadScene(Level);
		GraphicsOptionsManager graphics = OpenInGame<GraphicsOptionsManager>("Graphics");
		// Opening the panel applies the vsync toggle, which leaves the count at 0 here.
		Assert.Equal(0, QualitySettings.vSyncCount);
		// Waits out the first second, during which changes are ignored.
		Engine.RunFor(1f);
		graphics.SetRefreshRate(2);
		// Only the rate changes; the 1000-wide size stays.
		Assert.Equal("1000 x 1080 @ 144Hz", Screen.currentResolution.ToString());
	}
}
