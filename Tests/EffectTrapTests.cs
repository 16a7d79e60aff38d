/*
 * Builds traps directly with Make instead of loading a level, advances the engine and checks the
 * components the traps drive: lights, material colours, legacy animation, particle and line
 * effects, and audio. The first test sends several traps through one TriggerZone that a bare
 * object on the Player layer enters and then leaves. The other tests call Activate and Deactivate
 * directly.
 */
using System;
using SolriVia;
using UnityEngine;
using Xunit;

/// <summary>Traps that change lights, colours, animations, effects and sounds.</summary>
public class EffectTrapTests : GameTest
{
	[Fact]
	public void TriggerZoneFadesLightsRecoloursAndAnimatesAndPutsThemBackOnLeaving()
	{
		GameObject player = new GameObject("Player");
		player.layer = (int)WardenLayers.Player;
		player.AddComponent<CharacterController>();
		// Starts at x 10, outside the zone at the origin; moving to zero enters the zone and
		// moving back leaves it.
		player.transform.position = new Vector3(10f, 0f, 0f);
		FadeLightTrap lampOn = Make<FadeLightTrap>("Lamp");
		Light lamp = lampOn.gameObject.AddComponent<Light>();
		lamp.intensity = 0f;
		// With startOff and intensity 0 the lamp begins dark, fades up to 2 on entry and back down
		// on leaving.
		lampOn.startOff = true;
		lampOn.lightIntensity = 2f;
		lampOn.fadeSpeed = 4f;
		Light torch = Make<Light>("Torch");
		FadeLightTrap torchOut = Make<FadeLightTrap>("TorchFader");
		// Without startOff the fader works the other way round: the torch fades out on entry and
		// returns to 1 on leaving.
		torchOut.fadeLight = torch;
		torchOut.lightIntensity = 1f;
		torchOut.fadeSpeed = 4f;
		MaterialColourTrap tint = Make<MaterialColourTrap>("Banner");
		Renderer banner = tint.gameObject.AddComponent<MeshRenderer>();
		Color blue = new Color(0f, 0f, 1f, 1f);
		banner.material.SetColor("_Tint", blue);
		tint.materialProperty = "_Tint";
		tint.newCol = Color.red;
		ChangeEmissionColour glow = tint.gameObject.AddComponent<ChangeEmissionColour>();
		glow.activatedColour = Color.green;
		LegacyAnimTrap gate = Make<LegacyAnimTrap>("Gate");
		Animation gateAnim = gate.gameObject.AddComponent<Animation>();
		TriggerZone zone = Make<TriggerZone>("Zone");
		// TriggerZone needs a trigger collider to notice the player coming in.
		zone.gameObject.AddComponent<BoxCollider>().isTrigger = true;
		zone.traps = new Trap[] { lampOn, torchOut, tint, glow, gate };
		Engine.RunFor(1.1f);

		player.transform.position = Vector3.zero;
		Engine.RunFor(1f);

		Assert.InRange(lamp.intensity, 2f, 2.1f);
		Assert.InRange(torch.intensity, -0.1f, 0f);
		Assert.Equal(Color.red, banner.material.GetColor("_Tint"));
		Assert.Equal(Color.green, banner.material.GetColor("_EmissionColor"));
		Assert.True(gateAnim.isPlaying);

		player.transform.position = new Vector3(10f, 0f, 0f);
		Engine.RunFor(1f);

		Assert.InRange(lamp.intensity, -0.1f, 0f);
		Assert.InRange(torch.intensity, 1f, 1.1f);
		// Leaving puts the original blue tint back.
		Assert.Equal(blue, banner.material.GetColor("_Tint"));
		Assert.False(gateAnim.isPlaying);
	}

	[Fact]
	public void EffectTrapsEmitAtTheirPointsAndDrawBeamsBetweenTheirEnds()
	{
		// Effects are kept by name across tests, so each run uses fresh names.
		string id = Guid.NewGuid().ToString("N");
		SparklerEmitTrap burst = Make<SparklerEmitTrap>("Burst");
		burst.transform.position = new Vector3(1f, 2f, 3f);
		burst.agentName = "Burst" + id;
		burst.emitNum = 3;
		// posOffset is added to the trap's position: (1, 2, 3) plus up gives the (1, 3, 3) checked
		// below.
		burst.posOffset = Vector3.up;
		// resetActivation clears activated after emitting, so burst ends inactive while spray
		// stays active.
		burst.resetActivation = true;
		SparklerEmitTrap spray = Make<SparklerEmitTrap>("Spray");
		spray.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
		spray.emitPos = new GameObject("Nozzle").transform;
		spray.emitPos.position = new Vector3(5f, 0f, 0f);
		spray.agentName = "Spray" + id;
		spray.emitNum = 5;
		// emitPos replaces the trap's own position, and applyRot copies the trap's rotation onto
		// the effect.
		spray.applyRot = true;
		Transform from = new GameObject("From").transform;
		Transform to = new GameObject("To").transform;
		to.position = new Vector3(0f, 4f, 8f);
		TwineEmitTrap twine = Make<TwineEmitTrap>("Twine");
		twine.agentName = "Twine" + id;
		twine.startPos = from;
		twine.endPos = to;
		EnergyBeamTrap beam = Make<EnergyBeamTrap>("Beam");
		beam.startPoint = to;
		// The beam runs from to back to from, so its line positions come out in the reverse order
		// of the twine's.
		beam.endPoint = from;
		Engine.Run(1);

		burst.Activate();
		spray.Activate();
		twine.Activate();
		beam.Activate();

		ParticleSystem burstFx = GameObject.Find("Burst" + id).GetComponent<ParticleSystem>();
		Assert.Equal(3, burstFx.emitted);
		Assert.Equal(new Vector3(1f, 3f, 3f), burstFx.transform.position);
		Assert.False(burst.activated);
		ParticleSystem sprayFx = GameObject.Find("Spray" + id).GetComponent<ParticleSystem>();
		Assert.Equal(1, sprayFx.emitted);
		Assert.Equal(new Vector3(5f, 0f, 0f), sprayFx.transform.position);
		Assert.True(Quaternion.Angle(spray.transform.rotation, sprayFx.transform.rotation) < 0.1f);
		Assert.True(spray.activated);
		LineRenderer twineLine = GameObject.Find("Twine" + id).GetComponent<LineRenderer>();
		Assert.Equal(new[] { Vector3.zero, to.position }, twineLine.positions);
		// The beam's object is found under the fixed name EnergyBeam, not under an agent name.
		LineRenderer beamLine = GameObject.Find("EnergyBeam").GetComponent<LineRenderer>();
		Assert.Equal(new[] { to.position, Vector3.zero }, beamLine.positions);
	}

	[Fact]
	public void SoundTrapsPlayTheirCueAndTheSelectophoneFoundBelowThem()
	{
		SoapboxPlaySoundTrap chime = Make<SoapboxPlaySoundTrap>("Chime");
		AudioSource chimeSource = chime.gameObject.AddComponent<AudioSource>();
		SoapboxAgent chimeAgent = chime.GetComponent<SoapboxAgent>();
		SelectophoneTrap jukebox = Make<SelectophoneTrap>("Jukebox");
		// The selectophone sits under the jukebox trap, which finds it there without any reference
		// being set.
		JukeboxSelectophone tune = Make<JukeboxSelectophone>("Tune", jukebox.transform);
		AudioSource tuneSource = tune.gameObject.AddComponent<AudioSource>();
		SelectophoneTrap unwired = Make<SelectophoneTrap>("Unwired");
		Engine.Run(1);

		chime.Activate();
		jukebox.Activate();
		unwired.Activate();

		Assert.True(chimeAgent.playing);
		Assert.Equal(1, chimeSource.plays);
		Assert.Equal(1, tuneSource.plays);
		Assert.True(unwired.activated);
		// The unwired trap still counts as activated but logs an error about the missing
		// selectophone.
		Assert.Contains(Engine.errors, e => e.Contains("no assigned selectophone"));

		chime.Deactivate();

		Assert.False(chimeAgent.playing);
		Assert.False(chime.activated);
	}
}
