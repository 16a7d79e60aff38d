/*
 * - Handles saving and loading audio values
*/

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;
using SolriVia;

public class AudioOptionsManager : MonoBehaviour
{

    #region Properties
    public AudioMixer globalMixer;

    public Slider masterSlider;
    public Slider soundSlider;
    public Slider musicSlider;
    public bool debugThis = false;
    #endregion

    #region Public Methods
    void Awake()
    {
        LoadMixerValue("MasterVol", masterSlider);
        LoadMixerValue("SoundVol", soundSlider);
        LoadMixerValue("MusicVol", musicSlider);
        // Runs after the music slider has been loaded, so the jukebox's music ceiling starts at
        // the saved music level.
        JukeboxCombatMusicHandler.musicVolMax = musicSlider.value;
    }
    #endregion

    #region Private Methods
    // Loads value with given key from our globalMixer and assigns it to the given Slider
    void LoadMixerValue(string key, Slider slider)
    {
        // A key that was never saved reads as 0.0; the same string names both the pref and the
        // mixer parameter, so each key must match a parameter exposed on globalMixer.
        float val = PlayerPrefs.GetFloat(key, 0.0f);
        globalMixer.SetFloat(key, val);
        // If a change callback below is wired to this slider, setting value here can raise it, and
        // it only writes the same value back.
        slider.value = val;
    }
    #endregion

    #region UI Functions
    public void SliderChangeCallbackMaster(float value)
    {
        PlayerPrefs.SetFloat("MasterVol", value);
        globalMixer.SetFloat("MasterVol", value);
        if (debugThis) Debug.Log("MasterVol saved as " + value);
    }
    public void SliderChangeCallbackSound(float value)
    {
        PlayerPrefs.SetFloat("SoundVol", value);
        globalMixer.SetFloat("SoundVol", value);
        if (debugThis) Debug.Log("SoundVol saved as " + value);
    }
    public void SliderChangeCallbackMusic(float value)
    {
        PlayerPrefs.SetFloat("MusicVol", value);
        globalMixer.SetFloat("MusicVol", value);
        // Keeps the jukebox ceiling in step with the slider, as Awake does at load.
        JukeboxCombatMusicHandler.musicVolMax = value;
        if (debugThis) Debug.Log("MusicVol saved as " + value);
    }
    #endregion
}
