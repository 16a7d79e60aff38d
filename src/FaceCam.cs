/*
 * Turns this object each frame toward, or into alignment with, a target transform. It uses the
 * override if one is set, otherwise the main camera.
 */
using UnityEngine;

public class FaceCam : MonoBehaviour
{

    public enum FaceType
    {
        LookAt, MatchNormal, MatchAntiNormal
    }

    [Tooltip(
        "LookAt - Object will face it's Z directly towards the camera." +
        " MatchNormal - Object will align to the camera's rotation. " +
        "MatchAntiNormal - Object will align to the Z-negative of the camera's rotation.")]
    public FaceType faceType;

    [Tooltip("If filled, this will override the transform this will look at.")]
    public Transform transformOverride;

    void Update()
    {
        // The override takes priority over the camera. If neither exists, the object keeps its
        // current rotation.
        if (transformOverride != null)
        {
            switch (faceType)
            {
                case FaceType.LookAt:
                    // LookAt points this object's +Z at the target's position.
                    transform.LookAt(transformOverride);
                    break;

                case FaceType.MatchNormal:
                    // MatchNormal copies the target's facing rather than pointing at it, so every
                    // such object shares one orientation.
                    transform.forward = transformOverride.forward;
                    break;

                case FaceType.MatchAntiNormal:
                    // MatchAntiNormal faces the opposite way, back toward whatever the target
                    // faces.
                    transform.forward = -transformOverride.forward;
                    break;
            }
        }
        else if (Camera.main)
        {
            switch (faceType)
            {
                case FaceType.LookAt:
                    transform.LookAt(Camera.main.transform);
                    break;

                case FaceType.MatchNormal:
                    transform.forward = Camera.main.transform.forward;
                    break;

                case FaceType.MatchAntiNormal:
                    transform.forward = -Camera.main.transform.forward;
                    break;
            }
        }
    }
}
