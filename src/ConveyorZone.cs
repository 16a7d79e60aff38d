/*
 * Pushes anything that stays in the trigger along the zone's forward axis. The method depends on
 * what it is: Move for character controllers (at 0.2 of pushSpeed), MovePosition for rigidbodies,
 * and a world-space Translate for anything else. Objects on the two weapon layers are not
 * translated.
 */
using UnityEngine;

public class ConveyorZone : SuperBehaviour {
	[Range(1f,100f)]
	public float pushSpeed = 2f;

	void OnTriggerStay (Collider hit) {
		CharacterController contro = hit.gameObject.GetComponent<CharacterController>();
		if(contro!=null) {
			contro.Move(transform.forward*pushSpeed*Time.deltaTime*0.2f);
        } else if (hit.GetComponent<Rigidbody>()) {
            hit.GetComponent<Rigidbody>().MovePosition(hit.GetComponent<Rigidbody>().position + (transform.forward * pushSpeed * Time.fixedDeltaTime));
		} else if (hit.gameObject.layer != (int)WardenLayers.WeaponCollide && hit.gameObject.layer != (int)WardenLayers.EnemyWeapon) {
			hit.transform.Translate(transform.forward*Time.deltaTime*pushSpeed, Space.World);
		}
	}
}
