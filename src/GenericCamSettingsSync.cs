using UnityEngine;
using SolriVia;

/// <summary>Will force the Camera to inherit the player's camera settings *once* (useful when you want to make an InGame CutsceneCam out of a warden)</summary>
[RequireComponent(typeof(Camera))]
public class GenericCamSettingsSync : MonoBehaviour
{
	Camera cam;

	void Start ()
	{
		cam = GetComponent<Camera>();
		// Only the constructor's side effect is wanted; it applies the player's camera settings to
		// this camera once.
		new CamRig.CamEffects(cam);
	}
}
