/*
 * Swaps the skybox to blackSky while the player is inside the trigger and puts the previous one
 * back on exit.
 */
using UnityEngine;

public class InteriorSkyZone : MonoBehaviour {
    public Material currentSky;
    public Material blackSky;

    void Start() {
        // Overwrites any value set in the inspector, so exit restores the skybox that was active
        // at Start.
        currentSky = RenderSettings.skybox;
    }

    void OnTriggerEnter(Collider hit) {
        if (hit.tag == "Player") {
            RenderSettings.skybox = blackSky;
        }
    }

    void OnTriggerExit(Collider hit) {
        if (hit.tag == "Player") {
            RenderSettings.skybox = currentSky;
        }
    }
}
