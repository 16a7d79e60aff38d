/*
 * Checks the lighting components on bare objects, without a level: ambient and fog fades, an
 * interior trigger that swaps the skybox, a camera that turns fog on only during its render, and
 * the hurt flash driving a Grayscale effect along a curve.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using Xunit;

/// <summary>Ambient light, fog and sky, and the player's hurt grey flash.</summary>
public class LightingTests : GameTest
{
	[Fact]
	public void AmbientLightAndFogFadeToTheNewStates()
	{
		Make<AmbientLightController>("Ambient");
		// One frame lets the controller start before its states are set.
		Engine.Run(1);

		AmbientLightController.SetStates(Color.red, Color.green);
		Engine.RunFor(1f);
		Assert.NotEqual(Color.red, RenderSettings.ambientLight);
		Engine.RunFor(10f);

		Assert.Equal(Color.red, RenderSettings.ambientLight);
		Assert.Equal(Color.green, RenderSettings.fogColor);
		Assert.Equal(1f, AmbientLightController.ambientAlpha);
	}

	[Fact]
	public void InteriorSkyIsBlackWhileThePlayerIsInside()
	{
		Material outdoor = RenderSettings.skybox;
		InteriorSkyZone zone = Make<InteriorSkyZone>("Interior");
		zone.gameObject.AddComponent<BoxCollider>().isTrigger = true;
		zone.blackSky = Engine.CreateAsset<Material>("Black");
		GameObject player = new GameObject("Player");
		player.tag = "Player";
		// The CharacterController gives the player a collider that the zone's trigger can detect;
		// the zone is a unit box at the origin.
		player.AddComponent<CharacterController>();
		player.transform.position = new Vector3(10f, 0f, 0f);
		Engine.Run(2);

		player.transform.position = Vector3.zero;
		Engine.Run(2);
		Assert.Same(zone.blackSky, RenderSettings.skybox);
		player.transform.position = new Vector3(10f, 0f, 0f);
		Engine.Run(2);
		Assert.Same(outdoor, RenderSettings.skybox);
	}

	[Fact]
	public void CameraSetsItsFogOnlyWhileItRenders()
	{
		Camera cam = Make<Camera>("Cam");
		cam.gameObject.AddComponent<CameraDisableFog>();
		bool fogDuringRender = false;
		// The probe records RenderSettings.fog during the render, so read must be set before
		// Render is called.
		cam.gameObject.AddComponent<FogProbe>().read = () => fogDuringRender = RenderSettings.fog;
		RenderSettings.fog = false;

		cam.Render();

		Assert.True(fogDuringRender);
		Assert.False(RenderSettings.fog);
	}

	/// <summary>Reads the fog while the camera renders, after CameraDisableFog has set it.</summary>
	class FogProbe : MonoBehaviour
	{
		public System.Action read;

		void OnPreRender()
		{
			read();
		}
	}

	[Fact]
	public void HurtFlashRunsTheGreyscaleAlongItsCurve()
	{
		PlayerHurtGreyFlash flash = Make<PlayerHurtGreyFlash>("Cam");
		Grayscale grey = flash.gameObject.AddComponent<Grayscale>();
		flash.greyscaleCurve.AddKey(0f, 0f);
		flash.greyscaleCurve.AddKey(0.5f, 1f);
		flash.greyscaleCurve.AddKey(1.1f, 0f);
		Engine.Run(1);

		PlayerHurtGreyFlash.Flash();
		// 0.55 s is just past the curve's peak of 1 at 0.5 s. The later 1.55 s is past the last
		// key at 1.1 s, where the curve is back at 0.
		Engine.RunFor(0.55f);
		Assert.True(grey.intensity > 0.9f);
		Engine.RunFor(1f);
		Assert.Equal(0f, grey.intensity);
	}
}
