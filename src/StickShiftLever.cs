/*
 * Turns a lever into a remote control: while the player stays at it, stick input moves each active
 * StickShiftTargetObject within the camera's horizontal frame. Operating raises each target's glow
 * and camera priority and activates an optional zone camera and trap. It then polls input each
 * frame until Use is pressed again or the player drifts away. Finally it stops the targets and
 * undoes those changes in turn.
 */
using UnityEngine;
using System.Collections;
using SolriVia;

public class StickShiftLever : Trap {

    public ZoneCameraTrap zoneCam;
    public Trap trapOnActivate;
    public StickShiftTargetObject[] objects;
    public Color switchColour;

    public float speed = 5;

    void Start()
    {
        // The lever and each active target share one colour; targets start at the resting glow of
        // 0.25.
        ren.material.SetColor("_Tint", switchColour);
        foreach (StickShiftTargetObject obj in objects)
        {
            if (obj.isActiveAndEnabled)
            {
                obj.SetColour(switchColour);
                obj.SetEmission(0.25f);
            }
        }
    }

    public override void Activate()
    {
        base.Activate();
        StartCoroutine(Operating());
    }

    IEnumerator Operating()
    {
        var playerAnim = Player.instance.GetComponent<Animator>();
        var stickAnim = GetComponent<Animator>();

        var inputVel = Vector3.zero;
        var lastFrameInput = Vector3.zero;
        var playerPos = Player.instance.pos;

        Player.instance.InactiveInit("animTrigger?", "ShiftStick");

        foreach (StickShiftTargetObject obj in objects)
        {
            if (obj.isActiveAndEnabled)
            {
                obj.SetColour(switchColour);
                obj.SetEmission(0.51f);
                // Priority rises by 10 while a target is controlled. The matching -10 at the end
                // is applied only to objects still active and enabled at that point.
                obj.poi.priority += 10;
            }
        }

        if (zoneCam)
        {
            zoneCam.Activate();
        }
        if (trapOnActivate)
        {
            trapOnActivate.Activate();
        }

        // The pause lets the frame of activation pass before GetButtonDown is polled, so a Use
        // press in that frame cannot end the loop at once.
        yield return new WaitForSeconds(0.1f);

        // Moving the player 0.1 units from the starting position also ends control.
        while (!WardenBehaviour.rewired.GetButtonDown("Use") && Vector3.Distance(Player.instance.pos, playerPos) < 0.1f)
        {
            inputVel.x = WardenBehaviour.rewired.GetAxis("MoveX");
            inputVel.z = WardenBehaviour.rewired.GetAxis("MoveY");
            inputVel = Vector3.ClampMagnitude(inputVel, 1);

            // Rotating by the flattened camera facing makes pushing up move the targets away from
            // the camera. Zeroing y keeps them driven only horizontally.
            inputVel = Quaternion.LookRotation(CamRig.activeCam.transform.forward.Flat(), Vector3.up) * inputVel;
            inputVel.y = 0;

            foreach (StickShiftTargetObject obj in objects)
            {
                if (obj.isActiveAndEnabled)
                {
                    // This is a displacement per frame: at full input and speed 5, a target moves
                    // 5 units per second.
                    obj.Move(inputVel * Time.deltaTime * speed);
                }
            }
            // The negated input, rotated by the inherited rot, feeds the X and Z blend values on
            // both the player and the stick.
            var stickAlignedVel = rot * -inputVel;
            playerAnim.SetFloat("XScale", stickAlignedVel.x);
            playerAnim.SetFloat("ZScale", stickAlignedVel.z);
            stickAnim.SetFloat("X", stickAlignedVel.x);
            stickAnim.SetFloat("Z", stickAlignedVel.z);

            // A change of more than 0.3 between frames, such as going from rest to half tilt,
            // plays the lever sound.
            if (Vector3.Distance(inputVel, lastFrameInput) > 0.3f && sound)
            {
                sound.Play("Lever");
            }
            lastFrameInput = inputVel;
            yield return null;
        }

        foreach (StickShiftTargetObject obj in objects)
        {
            if (obj.isActiveAndEnabled)
            {
                // A zero move makes each target heavy again and stops its move sound.
                obj.Move(Vector3.zero);
            }
        }

        stickAnim.SetFloat("X", 0);
        stickAnim.SetFloat("Z", 0);

        if (zoneCam)
        {
            zoneCam.Deactivate();
        }
        if (trapOnActivate)
        {
            trapOnActivate.Deactivate();
        }
        Deactivate();
        Player.instance.InactiveInit("idleTime?", 0.1f, "resetTimescale?", false);
        foreach (StickShiftTargetObject obj in objects)
        {
            if (obj.isActiveAndEnabled)
            {
                obj.SetEmission(0.25f);
                obj.poi.priority -= 10;
            }
        }
    }

}
