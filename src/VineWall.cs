/*
 * A breakable wall that logs an error and pauses the editor on start. Each trigger hit from the
 * WeaponCollide layer costs 1 of its 3 hp and bursts 40 particles. At zero hp it removes its
 * collider and mesh renderers.
 */
using UnityEngine;

public class VineWall : MonoBehaviour {

    ParticleSystem ps;
    int hp = 3;

	void Start () {
        ps = GetComponentInChildren<ParticleSystem>();
        Debug.LogError("VINEWALL SCRIPT IS DEPRECATED, PLEASE LET ROBIN KNOW IF YOU SEE THIS MESSAGE.");
        Debug.Break();
    }
	
	void OnTriggerEnter(Collider hit) {
        if(hit.gameObject.layer == (int)WardenLayers.WeaponCollide) {
            Hurt();
        }
    }

    void Hurt() {
        hp--;
        ps.Emit(40);
        if(hp <= 0) {
            Die();
        }
    }

    /// <summary>
    /// Only the collider and the renderers go, so the GameObject and its particle system stay and
    /// the last burst can finish.
    /// </summary>
    void Die() {
        Destroy(GetComponent<Collider>());
        foreach (var mesh in GetComponentsInChildren<MeshRenderer>()) {
            Destroy(mesh);
        }
    }
}
