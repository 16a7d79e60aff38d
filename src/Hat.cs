/*
 * A hat that the player can wear or drop. Activate turns off its colliders and use trigger and
 * makes the inherited rb kinematic. It then parents the hat to the player's hat locator, equips it
 * and sets its progress flag. Deactivate reverses each of these, puts it back on layer 0 with no
 * parent, and destroys it if destroyOnDrop is set.
 */
using UnityEngine;
using SolriVia;

public class Hat : Trap {

    public enum hatHairType { FullHair, HatHair, NoHair };

    public eProgressFlags flag;
    public hatHairType hairType;
    [Tooltip("For hats that shouldn't exist off of the player's head")]
    public bool destroyOnDrop;

    Collider sphere;
    Collider box;
    GenericUseTrigger gut;

	/// <summary>
	/// Start caches the components that Activate and Deactivate use, so it must run before either
	/// is called.
	/// </summary>
	void Start () {
        sphere = GetComponent<SphereCollider>();
        box = GetComponent<BoxCollider>();
        gut = GetComponent<GenericUseTrigger>();
	}

    public override void Activate() {
        sphere.enabled = false;
        box.enabled = false;
        gut.enabled = false;
        // Kinematic with no gravity, the hat follows the head locator instead of being simulated.
        rb.isKinematic = true;
        rb.useGravity = false;
        gameObject.layer = (int)WardenLayers.Player;
        transform.SetParent(Player.instance.locators.hat);
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
        Player.instance.EquipHat(this);

        // Picking the hat up sets its progress flag, and dropping it does not clear the flag.
        SetProgressFlag.SetFlag(flag, true);
    }

    public override void Deactivate() {
        sphere.enabled = true;
        box.enabled = true;
        gut.enabled = true;
        rb.isKinematic = false;
        rb.useGravity = true;
        gameObject.layer = 0;
        transform.SetParent(null);
        if (destroyOnDrop)
            DestroyObject(gameObject);
    }
}
