/*
 * Bends a plant's pivot child toward a tilt driven by whatever is inside its trigger. Each trigger
 * event updates a target rotation and a per-frame step, and Update turns the pivot toward the
 * target by that step. On entry, the current distance is saved as maxDistance. The bend angle is
 * maxAngle * (1 - distance / maxDistance), so it starts at 0 and reaches maxAngle as the object
 * closes in. Exit resets the target to the pivot's starting rotation. Within 20 units of the
 * player the trigger is enabled, and beyond that it is disabled and any bend in progress stops
 * where it is.
 */
using UnityEngine;

public class GrassRuffle : WardenBehaviour {

    const float rotateSpeed = 10;

    [SerializeField, Range(10,80), Tooltip("The maximum angle the object can rotate")]
    protected float maxAngle = 50;

    Quaternion targetRotation;
    Quaternion startingYRotation;
    Transform pivotObject;

    Vector3 directionToCollisor;
    Vector3 bendAxis;

    float step;
    float maxDistance;

    Renderer rend;

    void Start() {
        rend = GetComponentInChildren<Renderer>();
        // The integer overload gives each instance a _freq from 5 to 14, and the upper bound 15 is
        // excluded.
        rend.material.SetFloat("_freq", Random.Range(5, 15));

        pivotObject = transform.GetChild(0);
        // Stores the pivot's full starting world rotation, and every bend is applied on top of it.
        startingYRotation = pivotObject.transform.rotation;
    }

    void Update() {
        if (Player.instance && Vector3.Distance(pos, Player.instance.pos) < 20f) {
            col.enabled = true;
            if (pivotObject.rotation != targetRotation) {
                // Step is in degrees per frame, fixed when the last trigger event ran.
                pivotObject.rotation = Quaternion.RotateTowards(pivotObject.rotation, targetRotation, step);
            }
        } else {
            col.enabled = false;
        }


    }

    void UpdateTargetRotation(Collider other) {
        directionToCollisor = other.transform.position - pivotObject.transform.position;
        bendAxis = Vector3.Cross(directionToCollisor, Vector3.up); // defines which axis the object should rotate.
        // For example, with maxAngle 50, an entry distance of 2 and a current distance of 1, the
        // bend is 50 - 0.5*50 = 25 degrees about bendAxis.
        targetRotation = Quaternion.AngleAxis(maxAngle - (directionToCollisor.magnitude / maxDistance) * maxAngle, bendAxis) * startingYRotation;
        // The step spreads the remaining angle so each frame covers rotateSpeed * deltaTime of it.
        step = Quaternion.Angle(targetRotation, pivotObject.rotation) * Time.deltaTime *  rotateSpeed;
    }

    void OnTriggerEnter(Collider other) {
        if (other.gameObject.tag == "Player") {
            if (name.Contains("Mushroom"))
                uGUI.guiSounds.Play("MushroomRuffle");
            else
                uGUI.guiSounds.Play("GrassRuffle");
        }
        // Calculate the distance beetween the objetc and the collisor
        maxDistance = Vector3.Distance(pivotObject.transform.position, other.transform.position);
        UpdateTargetRotation(other);
    }

    // If collider is still inside it's bounding box, update the rotation
    void OnTriggerStay(Collider other) {
        UpdateTargetRotation(other);
    }

    void OnTriggerExit() {
        targetRotation = startingYRotation;
        step = Quaternion.Angle(targetRotation, pivotObject.rotation) * Time.deltaTime * rotateSpeed;
    }
}
