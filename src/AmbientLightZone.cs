/*
 * Sets the ambient light from the share of lit influencers, blending minLight to maxLight, and
 * optionally sets the fog, both through AmbientLightController. It applies this when the player
 * enters the zone and each time an influencer reports on or off.
 */
using UnityEngine;

public class AmbientLightZone : MonoBehaviour {
    public bool setColour, setFog;

    public Color minLight, maxLight;
    public Color fog;

    [Tooltip("Each time one of these light objects is lit, the light colour will increase towards max.")]
    public LightObject[] influencers;

    [Tooltip("This many influencers must be lit to reach max light. Leave at 0 to use the total number of influencers.")]
    public int influencersForMaxLight;

    int litInfluencers;
    public bool debugThis;

    float lightFraction {
        get {
            // Example: influencersForMaxLight 4 with 2 lit gives 0.5. Color.Lerp clamps to 1, so
            // lighting more than the limit stays at maxLight.
            if (influencersForMaxLight > 0)
                return (float)litInfluencers / (float)influencersForMaxLight;
            if (influencers.Length > 0)
                return (float)litInfluencers / (float)influencers.Length;

            // With no limit and no influencers, the zone always uses minLight.
            return 0;
        }
    }

    void Start() {
        //make sure all influencers know about this zone, so on/off gets reported
        foreach (LightObject lo in influencers) {
            lo.RegisterAmbientZone(this);
        }
    }

    void OnTriggerEnter(Collider other) {
        if (other.tag == "Player")
            SetLight();
    }

    /// <summary>
    /// Each call changes the count by one and reapplies the colours straight away, even while the
    /// player is elsewhere.
    /// </summary>
    public void InfluencerOn() {
        litInfluencers++;
        SetLight();
    }
    public void InfluencerOff() {
        litInfluencers--;
        SetLight();
    }

    void SetLight() {
        if (setColour) AmbientLightController.SetLight(Color.Lerp(minLight, maxLight, lightFraction));
        if (setFog) AmbientLightController.SetFog(fog);
    }
}
