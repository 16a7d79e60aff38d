/*
 * Spins this object at one speed around each enabled axis, in local or world space.
 */
using UnityEngine;

public class RotateOnAxes : MonoBehaviour {

    [Range(-200, 200), Tooltip("Degrees per second of rotation")]
    public float rotateSpeed;

    public bool rotateX, rotateY, rotateZ;
    public Space space;
    
	void Update () {
        // Rates are scaled by frame time; for example, a speed of 90 turns a quarter turn per
        // second around each chosen axis.
        transform.Rotate((rotateX ? rotateSpeed : 0) * Time.deltaTime,
            (rotateY ? rotateSpeed : 0) * Time.deltaTime,
            (rotateZ ? rotateSpeed : 0) * Time.deltaTime, space);
	}
}
