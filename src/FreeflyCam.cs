/*
 * A detachable free-fly camera with one scene instance, which stores itself in Start and then
 * hides itself. The static Activate, Deactivate and Toggle calls show or hide that instance. They
 * also put its camera in front, hide or show the game GUI, and either freeze the player or give
 * control back. So Start must have run before any static call. While it is in control, Update
 * flies the camera from Rewired axes, and Jump leaves the mode. Keyboard keys turn depth of field
 * on or off and adjust its focus.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class FreeflyCam : WardenBehaviour {

    static FreeflyCam instance;
    static bool activated;
    const float t = 10;  // translation speed
    const float r = 100; // rotation speed

    bool control;

    DepthOfField dof;
    Camera cam;

    void Start() {
        instance = this;
        cam = GetComponentInChildren<Camera>();
        dof = GetComponentInChildren<DepthOfField>();
        gameObject.SetActive(false);
    }

	void Update () {
        if (control) {
            // Unscaled delta time keeps the camera flying even when Time.timeScale is zero.
            transform.Translate(rewired.GetAxis("MoveX") * t * Time.unscaledDeltaTime, 0, rewired.GetAxis("MoveY") * t * Time.unscaledDeltaTime, Space.Self);
            // World-space vertical motion: Ability raises the camera and Target lowers it, so
            // holding both cancels out.
            transform.Translate(0, (-rewired.GetAxis("Target") + rewired.GetAxis("Ability")) * t * Time.unscaledDeltaTime, 0, Space.World);
            // Yaw turns about the world up axis and pitch turns about the local right axis, which
            // keeps the horizon from rolling.
            transform.Rotate(0, rewired.GetAxis("CamX") * r * Time.unscaledDeltaTime, 0, Space.World);
            transform.Rotate(rewired.GetAxis("CamY") * r * Time.unscaledDeltaTime, 0, 0, Space.Self);
        }

        if (rewired.GetButtonDown("Jump")) {
            Deactivate();
        }

        if(Input.GetKeyDown(KeyCode.P)) {
            dof.enabled = !dof.enabled;
        }

        // These adjustments use scaled Time.deltaTime, so they freeze when timeScale is zero,
        // unlike the movement above.
        if(dof.enabled) {
            if (Input.GetKey(KeyCode.Less)) {
                dof.focalSize -= Time.deltaTime;
            } else if (Input.GetKey(KeyCode.RightBracket)) {
                dof.focalLength += Time.deltaTime;
            } else if (Input.GetKey(KeyCode.Greater)) {
                dof.focalSize += Time.deltaTime;
            } else if (Input.GetKey(KeyCode.LeftBracket)) {
                dof.focalLength -= Time.deltaTime;
            }
        }


    }

    static public void Toggle() {
        if(activated) {
            Deactivate();
        } else {
            Activate();
        }
    }

    static public void Activate() {
        activated = true;
        instance.gameObject.SetActive(true);
        // Depth 100 draws this camera over any camera with a lower depth.
        instance.cam.depth = 100;
        instance.TakeControl();
        uGUI.gameGUI.Hide();
    }

    static public void Deactivate() {
        activated = false;
        instance.ReleaseControl();
        instance.gameObject.SetActive(false);
        uGUI.gameGUI.Show();
    }

    void TakeControl() {
        Player.instance.InactiveInit();
        control = true;
    }

    void ReleaseControl() {
        Player.instance.InactiveInit("idleTime?", 0.1f);
        control = false;
    }

    /// <summary>
    /// Hands input between this camera and the player without leaving free-fly mode.
    /// </summary>
    static public void ToggleControl() {
        if (instance.control)
            instance.ReleaseControl();
        else
            instance.TakeControl();
    }
}
