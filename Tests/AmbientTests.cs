using UnityEngine;
using Xunit;

/// <summary>Job 14.4: ambient animation driven by time.</summary>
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

		Engine.Run(30, 1f / 30f);

		Assert.Equal(90f, rotator.transform.eulerAngles.y, 1);
		Assert.Equal(5f + Mathf.Sin(Time.time) * 2f, bob.transform.position.y, 3);
	}
}
