using UnityEngine;

public class CameraDisableFog : MonoBehaviour{
	[SerializeField] private bool enableFog = true;
	
	private bool previousFogState;

	/// <summary>
	/// The camera's own fog setting applies only while it renders, and is then restored so other
	/// cameras get the scene setting.
	/// </summary>
	private void OnPreRender(){
		// Note: Current fog state is stored in OnPreRender(),
		// but in some cases you might want to store it in OnPreCull()
		// -> it depends if you are doing something like changing renderingPath.
		previousFogState = RenderSettings.fog;
		RenderSettings.fog = enableFog;
	}

	private void OnPostRender(){
		RenderSettings.fog = previousFogState;
	}

}
