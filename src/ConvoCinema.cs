using SolriVia;
using UnityEngine;

/// <summary>CameraRig for Cutscene Cameras, to be used with the Convo system.</summary>
/// <remarks>Made to use with a 'Convo' component, where numbered child cameras can be switched between dynamically throughout&mdash;Can use a custom ConvoCamera object you've made in 3DSMax, or vanilla Unity Camera components.</remarks>
public class ConvoCinema : MonoBehaviour
{
	/// <summary>
	/// The order comes from GetComponentsInChildren, and that order defines the camera numbers used
	/// in XML.
	/// </summary>
	Camera[] cams;
	CamRig.CamEffects[] effects;

	Camera activeCam;

	void Start ()
	{
		cams = GetComponentsInChildren<Camera>();
		// Effects are built while the cameras are still enabled, then every camera starts inactive
		// until SetCam picks one.
		effects = new CamRig.CamEffects[cams.Length];
		int i = 0;
		foreach (Camera cam in cams)
		{
			cam.gameObject.SetActive(false);
			effects[i++] = new CamRig.CamEffects(cam);
		}
	}

	/// <summary>
	/// newCamIndex is 1-based: valid values run from 1 to cams.Length, so 1 selects cams[0].
	/// Anything else logs an error and returns false.
	/// </summary>
	public bool SetCam (int newCamIndex)
	{
		if (newCamIndex > 0 && newCamIndex <= cams.Length)
		{
			if (activeCam != null) activeCam.gameObject.SetActive(false);

			effects[newCamIndex-1].Refresh();
			activeCam = cams[newCamIndex-1];
			activeCam.gameObject.SetActive(true);
			CamRig.activeCam = activeCam;

			return true;
		}
		else
		{
			Debug.LogError("No camera #" + newCamIndex + " found on ConvoCamRig " + name);
			return false;
		}
	}

	public void Deactivate()
	{
		if (activeCam) activeCam.gameObject.SetActive(false);
		activeCam = null;
	}
}
