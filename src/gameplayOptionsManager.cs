/*
 * - Handles user playerpref input and output for camara controls
*/

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;

/// <summary>
/// Loads saved camera, health bar and GUI scale prefs at start and writes them back from UI
/// callbacks.
/// </summary>
public class GameplayOptionsManager : MonoBehaviour
{

    #region Properties
    [FormerlySerializedAs("invertCam")]
    public Toggle invertVertical;
    public Toggle invertHorizontal;
    public Toggle showHealthBars;
    public bool debugThis = false;
    #endregion

    #region Public Methods
    // Runs on game start. Loads from saved data, or sets to default, then proceedes to generate UI
    void Start()
    {
        bool b;

        // look sensitivity
        float val = PlayerPrefs.GetFloat("LookSensitivity", 1.0f);
        CamRig.sensitivity = val;

        // camera inversion
        b = (PlayerPrefs.GetInt("InvertCam", 0) == 1) ? true : false;
        CamRig.SetVerticalInversion(b);
        // Setting isOn only when it differs avoids firing the toggle's change callback for no
        // reason.
        if (invertVertical.isOn != b) invertVertical.isOn = b;

        b = (PlayerPrefs.GetInt("InvertCamHori", 0) == 1) ? true : false;
        CamRig.SetHorizontalInversion(b);
        if (invertHorizontal.isOn != b) invertHorizontal.isOn = b;

        // player healthbar display
        b = (PlayerPrefs.GetInt("ShowHealthBars", 1) == 1) ? true : false;
        // Health bars default to shown when nothing is saved.
        if (showHealthBars.isOn != b) showHealthBars.isOn = b;

        // GUI Scale/DPI
        val = PlayerPrefs.GetFloat("GUIScale", 9.0f);
        // The slider stores tenths, so the default 9 gives a scale factor of 0.9.
        if (UGUIManager.instance) UGUIManager.instance.scaler.scaleFactor = (val / 10.0f);
    }//end of Start()
    #endregion

    #region UI Functions
    // ADJUST LookSensitivity FROM UI INPUT [GUI  Method]
    public void AdjustLookSensitivity(float value)
    {
        PlayerPrefs.SetFloat("LookSensitivity", value);
        CamRig.sensitivity = value;
        if (debugThis) Debug.Log("LookSensitivity saved as " + value);

    }//end of AdjustLookSensitivity( value )

    // TOGGLE InvertCam FROM UI INPUT [GUI  Method]
    public void ToggleInvertVertCam(bool value)
    {
        // CamRig applies the inversion and writes it to PlayerPrefs.
        CamRig.SetVerticalInversion(value);
        if (debugThis) Debug.Log("toggling InvertCam pref to " + value);

    }//end of ToggleInvertVertCam(value)

    // TOGGLE InvertCam FROM UI INPUT [GUI  Method]
    public void ToggleInvertHoriCam(bool value)
    {
        CamRig.SetHorizontalInversion(value);
        if (debugThis) Debug.Log("toggling InvertCamHori pref to " + value);

    }//end of ToggleInvertHoriCam(value)

    // TOGGLE HealthBar Visibility based on UI INPUT
    public void ToggleShowHealthBars(bool value)
    {
        HealthBar.showHealthBars = value;
        PlayerPrefs.SetInt("ShowHealthBars", (value)?1:0);
        if (debugThis) Debug.Log("ShowHealthBars saved as " + value);
    }

    // ADJUST GUIScaling FROM UI INPUT [GUI  Method]
    public void GUI_AdjustGUIScale(float value)
    {
        PlayerPrefs.SetFloat("GUIScale", value);
        // A value of 12 gives a scale factor of 1.2; skipped when no UGUIManager exists.
        if (UGUIManager.instance) UGUIManager.instance.scaler.scaleFactor = (value / 10.0f);
        if (debugThis) Debug.Log("GUIScale saved as " + value);

    }//end of GUI_AdjustGUIScale( value )
    #endregion
}//end of GameplayOptionsManager class
