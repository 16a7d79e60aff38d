/*
 * - Handles user playerpref input and output for graphical options
*/

using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Fills the graphics dropdowns and toggles in Start from the quality names, screen resolutions, a
/// fixed refresh list and saved prefs, then applies later UI changes to Screen, QualitySettings and
/// CamRig.
/// </summary>
public class GraphicsOptionsManager : MonoBehaviour
{

    #region Properties
    [SerializeField] private Toggle fullscreenToggle;
    [SerializeField] private Toggle bloomToggle;
    [SerializeField] private Toggle aaToggle;
    [SerializeField] private Toggle lightShaftsToggle;
    [SerializeField] private Toggle dofToggle;
    [SerializeField] private Toggle vsyncToggle;
    [SerializeField] private Dropdown qualDropdown;
    [SerializeField] private Dropdown resDropdown;
    [SerializeField] private Dropdown hzDropdown;

    /// <summary>
    /// Static, so every instance shares these indices; UpdateResolution reads resIndex and hzIndex
    /// together, so whichever setter ran last supplies one half and the stored value supplies the
    /// other.
    /// </summary>
    private static int qualIndex;
    private static int resIndex;
    private static int hzIndex;
    public static bool debugThis = false;

    /// <summary>
    /// Refresh rates offered in the hz dropdown; a dropdown position is an index into this array,
    /// so a saved HzIndex pref only means the same rate while this order holds.
    /// </summary>
    private readonly int[] refreshRates = new int[] { 60, 120, 144, 165, 240 };
    #endregion

    #region Public Methods
    void Start()
    {
        bool b;

        fullscreenToggle.isOn = Screen.fullScreen;

        //-------------------------------------
        // GENERATE QUALITY LEVELS
        qualDropdown.ClearOptions();
        // Options follow the order of QualitySettings.names, so a dropdown index equals a quality
        // level index and SetQualityLevel can pass it straight through.
        qualDropdown.AddOptions(new List<string>(QualitySettings.names));

        qualIndex = QualitySettings.GetQualityLevel();
        qualDropdown.value = qualIndex;
        qualDropdown.RefreshShownValue();

        //-------------------------------------
        // GENERATE RESOLUTION OPTIONS
        resDropdown.ClearOptions();
        foreach (Resolution r in Screen.resolutions)
        {
            string rstring = r.ToString();

            /* Format is annoying here, and is formatted like "____ @ ##hz", but we don't want that. */
            // Delimit by the @ symbol and take the first part
            rstring = rstring.Split('@')[0];

            //Remove any trailing whitespace
            rstring = rstring.Trim();

            // One option per entry of Screen.resolutions, in the same order, so resIndex can index
            // Screen.resolutions directly; two entries that differ only by refresh rate show the
            // same label.
            Dropdown.OptionData option = new Dropdown.OptionData(rstring);
            resDropdown.options.Add(option);
        }

        // Setup as current resolution after it is generated the first time
        resIndex = Array.IndexOf(Screen.resolutions, Screen.currentResolution);
        resDropdown.value = resIndex;
        resDropdown.RefreshShownValue();

        //-------------------------------------
        // GENERATE REFRESH RATES
        hzDropdown.ClearOptions();
        foreach (int rr in refreshRates)
        {
            Dropdown.OptionData option = new Dropdown.OptionData(rr + " hz");
            hzDropdown.options.Add(option);
        }
        // A missing pref gives index 0, which is 60 hz.
        hzIndex = PlayerPrefs.GetInt("HzIndex", 0);
        hzDropdown.value = hzIndex;
        hzDropdown.RefreshShownValue();

        //-------------------------------------
        // LOAD UP POSTPROCESSING TOGGLES
        Debug.Log("For the purpose of setting default graphics options, the current platform is detected as " + (Application.platform));

        //BLOOM
        b = (PlayerPrefs.GetInt("BloomEnabled", GetDefaultBloom()) == 1) ? true : false;
        // Without a saved BloomEnabled value the platform default decides; on WiiU, for example,
        // GetDefaultBloom returns 0, so b is false and bloom starts off.
        bloomToggle.isOn = b;
        CamRig.ToggleBloom(b);

        //DOF
        b = (PlayerPrefs.GetInt("DofEnabled", GetDefaultDof()) == 1) ? true : false;
        dofToggle.isOn = b;
        CamRig.ToggleDOF(b);

        //AA
        b = (PlayerPrefs.GetInt("AAEnabled", GetDefaultAA()) == 1) ? true : false;
        aaToggle.isOn = b;
        CamRig.ToggleAA(b);

        //LightShafts
        b = (PlayerPrefs.GetInt("LightShaftsEnabled", GetDefaultLightshafts()) == 1) ? true : false;
        lightShaftsToggle.isOn = b;
        CamRig.ToggleLightShafts(b);

        //VSYNC
        b = (PlayerPrefs.GetInt("VsyncEnabled", 0) == 1) ? true : false;
        vsyncToggle.isOn = b;
        // A vSyncCount of 1 waits for every vertical blank; 0 turns vsync off.
        QualitySettings.vSyncCount = b ? 1 : 0;
    }
    #endregion

    #region UI Functions
    public void SetQualityLevel(int index)
    {
        // Setting isOn or value in Start raises the controls' change events; this guard ignores
        // any call in the first second after the level loads, so those startup assignments don't
        // re-apply or flip settings.
        if (Time.timeSinceLevelLoad < 1.0f) return;
        QualitySettings.SetQualityLevel(index, true);
        if (debugThis) Debug.Log("Quality level set to " + QualitySettings.names[QualitySettings.GetQualityLevel()]);
    }
    public void SetResolutionIndex(int index)
    {
        if (Time.timeSinceLevelLoad < 1.0f) return;
        // Only the refresh index is saved to PlayerPrefs; the resolution choice is applied but not
        // stored here.
        resIndex = index;
        UpdateResolution();
        if (debugThis) Debug.Log("Resolution set to " + Screen.currentResolution.ToString());
    }
    public void SetRefreshRate(int index)
    {
        if (Time.timeSinceLevelLoad < 1.0f) return;
        PlayerPrefs.SetInt("HzIndex", index);
        hzIndex = index;
        UpdateResolution();
    }
    void UpdateResolution()
    {
        //safety check?
        if (Screen.resolutions.Length <= 0) return;

        // resIndex and hzIndex index Screen.resolutions and refreshRates; the resolution list
        // comes from the same source as the dropdown. A current resolution missing from the list
        // (resIndex -1) keeps the screen's size.
        Resolution res = (resIndex < 0) ? Screen.currentResolution : Screen.resolutions[resIndex];
        // Fullscreen comes from the toggle's current state and the rate from the fixed array; for
        // example, hzIndex 2 with a 2560x1440 entry requests 2560x1440 at 144 hz.
        Screen.SetResolution(res.width, res.height, fullscreenToggle.isOn, refreshRates[hzIndex]);
    }

    public void ToggleFullscreen()
    {
        if (Time.timeSinceLevelLoad < 1.0f) return;
        // Flips the current screen state rather than reading fullscreenToggle, so the two agree
        // only while they stay in step from the values Start set.
        Screen.fullScreen = !Screen.fullScreen;
    }
    public void UI_ToggleBloom()
    {
        if (Time.timeSinceLevelLoad < 1.0f) return;
        CamRig.ToggleBloom();
    }
    public void UI_ToggleDOF()
    {
        if (Time.timeSinceLevelLoad < 1.0f) return;
        CamRig.ToggleDOF();
    }
    public void UI_ToggleAA()
    {
        if (Time.timeSinceLevelLoad < 1.0f) return;
        CamRig.ToggleAA();
    }
    public void UI_ToggleLightShafts()
    {
        if (Time.timeSinceLevelLoad < 1.0f) return;
        CamRig.ToggleLightShafts();
    }
    public void UI_ToggleVsync()
    {
        if (Time.timeSinceLevelLoad < 1.0f) return;
        // Flips the stored pref instead of reading vsyncToggle, then saves and applies the result:
        // 0 becomes 1, and 1 or any other value becomes 0.
        int newValue = (PlayerPrefs.GetInt("VsyncEnabled", 0) == 0) ? 1 : 0;
        PlayerPrefs.SetInt("VsyncEnabled", newValue);
        QualitySettings.vSyncCount = newValue;
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// Returns 1 for the listed platforms and for any unlisted one; only WiiU gets 0. GetDefaultDof
    /// and GetDefaultAA follow the same table.
    /// </summary>
    int GetDefaultBloom()
    {
        switch (Application.platform)
        {
            case RuntimePlatform.PS4:
            case RuntimePlatform.XboxOne:
            case RuntimePlatform.OSXPlayer:
            case RuntimePlatform.WindowsPlayer:
            case RuntimePlatform.LinuxPlayer:
                return (1);
            case RuntimePlatform.WiiU:
                return (0);
        }
        return (1);
    }
    int GetDefaultDof()
    {
        switch (Application.platform)
        {
            case RuntimePlatform.PS4:
            case RuntimePlatform.XboxOne:
            case RuntimePlatform.OSXPlayer:
            case RuntimePlatform.WindowsPlayer:
            case RuntimePlatform.LinuxPlayer:
                return (1);
            case RuntimePlatform.WiiU:
                return (0);
        }
        return (1);
    }
    int GetDefaultAA()
    {
        switch (Application.platform)
        {
            case RuntimePlatform.PS4:
            case RuntimePlatform.XboxOne:
            case RuntimePlatform.OSXPlayer:
            case RuntimePlatform.WindowsPlayer:
            case RuntimePlatform.LinuxPlayer:
                return (1);
            case RuntimePlatform.WiiU:
                return (0);
        }
        return (1);
    }
    /// <summary>
    /// Unlike the other defaults, light shafts start on only for PS4, XboxOne and WindowsPlayer;
    /// WiiU, OSXPlayer, LinuxPlayer and every unlisted platform get 0.
    /// </summary>
    int GetDefaultLightshafts()
    {
        switch (Application.platform)
        {
            case RuntimePlatform.PS4:
            case RuntimePlatform.XboxOne:
            case RuntimePlatform.WindowsPlayer:
                return (1);
            case RuntimePlatform.WiiU:
            case RuntimePlatform.OSXPlayer:
            case RuntimePlatform.LinuxPlayer:
                return (0);
        }
        return (0);
    }
    #endregion
}
