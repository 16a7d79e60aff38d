/*
 * On entering any trigger, shakes the camera, emits wave and flash effects at its position, then
 * destroys itself.
 */
using UnityEngine;
using SolriVia;

public class BallistaShotScript : SuperBehaviour {

	void OnTriggerEnter(Collider other){
        CamRig.Shake(1,1);
        SparklerManager.Emit("WaveAttack", pos);
        SparklerManager.Emit("HitFlash", pos);
		Destroy(gameObject);
	}
}
