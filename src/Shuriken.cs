/*
 * Caches a particle system, its emission module and its renderer, and offers setters for a
 * constant or random-between-two-constants emission rate.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class Shuriken : MonoBehaviour {
    [HideInInspector]
    public ParticleSystem ps;
    [HideInInspector]
    public ParticleSystem.EmissionModule em;
    [HideInInspector]
    public Renderer ren;

    void Awake() {
        ps = GetComponent<ParticleSystem>();
        // The emission module is a handle to the system, so assigning rate on this cached copy
        // still changes the particle system.
        em = ps.emission;
        ren = ps.GetComponent<Renderer>();
    }

    public void SetRate(float rate) {
        // Skips calls made before Awake has cached the system.
        if (ps) {
            em.rate = new ParticleSystem.MinMaxCurve(rate);
        }
    }
    public void SetRate(float min, float max) {
        if (ps) {
            em.rate = new ParticleSystem.MinMaxCurve(min, max);
        }
    }
}
