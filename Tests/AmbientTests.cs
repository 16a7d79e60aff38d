using UnityEngine;
using Xunit;

/// <summary>Ambient animation driven by time.</summary>
public class AmbientTests : GameTest
{
	[Fact]
	public void RotatorSpinsAtItsSpeedAndBobberFollowsTheSine()
	{
		RotateOnAxes rotator = Make<RotateOnAxes>("Fan");
		rotator.rotateSpeed = 90f;
		rotator.rotateY = true;
		SineWaveBob bob = Make<SineWaveBob>("Buoy");
		bob.transform.position = new Vector3(0f, 5f, 0f);
		bob.intensity = 2f;

		// 30 frames of 1/30 s each make one second. At 90°/s that gives a 90° yaw.
		Engine.Run(30, 1f / 30f);

		Assert.Equal(90f, rotator.transform.eulerAngles.y, 1);
		// The bobber sits at its base height of 5 plus sin(time) × intensity 2.
		Assert.Equal(5f + Mathf.Sin(Time.time) * 2f, bob.transform.position.y, 3);
	}

	[Fact]
	public void FireFlickersWithinItsRangesScaledByTheAmbientLight()
	{
		// Ambient alpha 0.5 halves the lower bounds: range ≥ 7 × 0.5 = 3.5 and intensity ≥ 0.5 ×
		// 0.5 = 0.25.
		AmbientLightController.lightColour = new Color(1f, 1f, 1f, 0.5f);
		FlickeringFire fire = Make<FlickeringFire>("Fire");

		Engine.RunFor(20f);

		Light light = fire.GetComponent<Light>();
		Assert.InRange(light.range, 7f * 0.5f, 10f);
		Assert.InRange(light.intensity, 0.5f * 0.5f, 0.9f);
	}

	[Fact]
	public void EmissivePulsesAlongItsCurve()
	{
		PulseEmissive pulse = Make<PulseEmissive>("Lamp");
		pulse.gameObject.AddComponent<MeshRenderer>();
		pulse.pulseCurve.AddKey(0f, 1f);
		pulse.coolCol = Color.green;

		Engine.Run(2);

		Material mat = pulse.GetComponent<Renderer>().material;
		Assert.Equal(Color.green, mat.GetColor("_EmissiveTint"));
		Assert.Equal(0.5f, mat.GetFloat("_EmissiveStr"));
	}

	[Fact]
	public void BillboardFacesTheMainCamera()
	{
		Camera cam = Make<Camera>("Main");
		cam.tag = "MainCamera";
		// The camera stays at its default facing of +z. The plain billboard is expected to face
		// +z, and the anti-normal one to face −z.
		cam.transform.position = new Vector3(0f, 0f, 10f);
		FaceCam sprite = Make<FaceCam>("Sprite");
		FaceCam mirror = Make<FaceCam>("Mirror");
		mirror.faceType = FaceCam.FaceType.MatchAntiNormal;

		Engine.Run(1);

		Assert.True(Vector3.Angle(sprite.transform.forward, Vector3.forward) < 0.1f);
		Assert.True(Vector3.Angle(mirror.transform.forward, Vector3.back) < 0.1f);
	}

	[Fact]
	public void ShurikenSetsItsSystemsEmissionRate()
	{
		Shuriken shuriken = Make<Shuriken>("Sparks");

		shuriken.SetRate(25f);

		// SetRate is checked through the particle system's constant emission rate.
		Assert.Equal(25f, shuriken.GetComponent<ParticleSystem>().emissionRate.constantMax);
	}
}
