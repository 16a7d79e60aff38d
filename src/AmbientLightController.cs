/*
 * Keeps the target ambient light and fog colours in static fields and fades Unity's RenderSettings
 * toward them in a coroutine on the one stored instance. Callers set new targets through SetLight,
 * SetFog or SetStates. Each of these restarts the fade, so a newer call replaces an unfinished
 * fade. Awake must run first, because it stores the instance and seeds the targets from the
 * scene's current settings.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AmbientLightController : MonoBehaviour {
    static AmbientLightController instance;
    
    [System.Obsolete, Header("Legacy for reference only"), Tooltip("These are only still here temporarily for reference, values are now set from AmbientLightZones."), ReadOnly]
    public Color[] lightStates;
    [System.Obsolete, Header("Legacy for reference only"), Tooltip("These are only still here temporarily for reference, values are now set from AmbientLightZones."), ReadOnly]
    public Color[] fogStates;

    public static Color lightColour, fogColour;
    public static float ambientAlpha { get { return lightColour.a; } }

    float fadeDuration = 10;

    void Awake() {
        instance = this;
        lightColour = RenderSettings.ambientLight;
        fogColour = RenderSettings.fogColor;
    }

    /// <summary>
    /// Each frame blends the current values toward the targets by a fraction t that grows by
    /// deltaTime/fadeDuration, so with 10 the loop lasts about ten seconds.
    /// </summary>
    IEnumerator Fade() {
        float t = 0;
        while(t < 1) {
            RenderSettings.ambientLight = Color.Lerp(RenderSettings.ambientLight, lightColour, t);
            RenderSettings.fogColor = Color.Lerp(RenderSettings.fogColor, fogColour, t);

            t += Time.deltaTime / fadeDuration;
            yield return null;
        }
    }

    public static void SetLight(Color newLight) {
        SetStates(newLight, fogColour);
    }
    public static void SetFog(Color newFog) {
        SetStates(lightColour, newFog);
    }
    public static void SetStates(Color newLight, Color newFog) {
        lightColour = newLight;
        fogColour = newFog;

        // Stopping first means only one fade ever runs, and it starts again from t = 0.
        instance.StopAllCoroutines();
        instance.StartCoroutine("Fade");
    }
}
