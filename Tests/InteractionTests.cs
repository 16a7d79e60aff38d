using UnityEngine;
using Xunit;

/// <summary>What the tests played in a level build on: a level loaded as the program loads it, its player walked about.</summary>
public abstract class LevelPlayTest : GameTest
{
	/// <summary>Walks the player ahead (along z, as the stick pushed forward does) until past the point, then lets go till they stop.</summary>
	protected static void WalkTo(float z)
	{
		Rewired.HostInput.SetAxis("MoveY", 1f);
		for (int i = 0; i < 600 && Player.instance.transform.position.z < z; i++)
			Engine.Run(1);
		Rewired.HostInput.SetAxis("MoveY", 0f);
		Engine.RunFor(0.5f);
	}

	/// <summary>Presses an action and runs a few frames.</summary>
	protected static void Press(string action)
	{
		Rewired.HostInput.Press(action);
		Engine.Run(3);
	}

	/// <summary>A tagged object holding the component and a trigger box of the size, standing on the ground at z.</summary>
	protected static T Zone<T>(string name, float z, float size, string tag = "Untagged") where T : Component
	{
		GameObject go = global::Make.Object(null, name, typeof(BoxCollider), typeof(T));
		go.tag = tag;
		go.transform.position = new Vector3(0f, size / 2f, z);
		go.transform.localScale = Vector3.one * size;
		go.GetComponent<BoxCollider>().isTrigger = true;
		return go.GetComponent<T>();
	}

	/// <summary>A trap that switches the objects on, as a level's doors and rewards are shown.</summary>
	protected static SetObjectsActiveTrap Show(params GameObject[] objects)
	{
		foreach (GameObject go in objects)
			go.SetActive(false);
		SetObjectsActiveTrap trap = global::Make.Object<SetObjectsActiveTrap>(null, "Show");
		trap.objectsOn = objects;
		return trap;
	}
}

/// <summary>Use prompts the player walks into and uses.</summary>
public class GenericUseTests : LevelPlayTest
{
	static GenericUseTrigger Lever(string name, GameObject opens)
	{
		GenericUseTrigger lever = Zone<GenericUseTrigger>(name, 5f, 4f, "Zones/GenericUse");
		lever.traps = new Trap[] { Show(opens) };
		return lever;
	}

	[Fact]
	public void UseFiresThePromptsTrapsOnlyInReach()
	{
		EnterLevel();
		GameObject gate = new GameObject("Gate");
		Engine.Build(() => Lever("Lever", gate));

		Press("Use");
		bool openedFromAfar = gate.activeSelf;
		WalkTo(4f);
		Press("Use");

		Assert.False(openedFromAfar);
		Assert.True(gate.activeSelf);
	}

	[Fact]
	public void TorchPromptIsIgnoredUntilTheTorchIsLit()
	{
		Player player = EnterLevel();
		GameObject brazier = new GameObject("Brazier");
		Engine.Build(() => Lever("Brazier", brazier).requireTorch = true);
		WalkTo(4f);

		Press("Use");
		bool litWithoutTorch = brazier.activeSelf;
		player.GiveTorch();
		Engine.Run(1);
		Press("Torch");
		player.SendMessage("LightTorch");
		Engine.RunFor(2.5f);
		Press("Use");

		Assert.False(litWithoutTorch);
		Assert.True(player.torchLit);
		Assert.True(brazier.activeSelf);
	}

	/// <summary>Switches to the next unlocked form and waits out the shapeshift, the lift clip's end standing the new form up.</summary>
	static void Shapeshift()
	{
		Press("SwitchRight");
		Engine.RunFor(2f);
		Player.instance.SendMessage("StandInit");
		Engine.Run(3);
	}

	[Fact]
	public void PromptsWorkOnlyForTheirFormsAsTheFormChanges()
	{
		EnterLevel();
		GameObject tavianGate = new GameObject("TavianGate");
		GameObject medeiraGate = new GameObject("MedeiraGate");
		Engine.Build(() =>
		{
			Lever("TavianLever", tavianGate).worksForWardens = "Tavian";
			Lever("MedeiraLever", medeiraGate).worksForWardens = "Medeira";
		});
		SetProgressFlag.SetFlag(eProgressFlags.Warden_MedeiraUnlocked, true);
		WalkTo(4f);

		Shapeshift();
		Press("Use");
		WardenForms first = Player.instance.wardenForm;
		bool medeiraOpened = medeiraGate.activeSelf, tavianOpenedByMedeira = tavianGate.activeSelf;
		medeiraGate.SetActive(false);
		Shapeshift();
		Press("Use");

		Assert.Equal(WardenForms.Medeira, first);
		Assert.True(medeiraOpened);
		Assert.False(tavianOpenedByMedeira);
		Assert.Equal(WardenForms.Tavian, Player.instance.wardenForm);
		Assert.True(tavianGate.activeSelf);
		Assert.False(medeiraGate.activeSelf);
	}
}

/// <summary>A holdable is picked up, carried, dropped and thrown.</summary>
public class HoldableTests : LevelPlayTest
{
	/// <summary>A crate on the ground ahead: a solid box, a wide trigger to reach it by, and its body.</summary>
	static Rigidbody Crate()
	{
		Rigidbody crate = null;
		Engine.Build(() =>
		{
			GameObject go = global::Make.Object(null, "Crate", typeof(BoxCollider), typeof(SphereCollider), typeof(Holdable));
			go.tag = "Entities/Holdable";
			go.transform.position = new Vector3(0f, 0.5f, 6f);
			SphereCollider reach = go.GetComponent<SphereCollider>();
			reach.isTrigger = true;
			reach.radius = 2f;
			crate = go.GetComponent<Rigidbody>();
		});
		return crate;
	}

	/// <summary>Walks up to the crate and picks it up, the clip's event lifting it, then stands again.</summary>
	static Player PickUp(Rigidbody crate)
	{
		Player player = Player.instance;
		WalkTo(3f);
		Press("Use");
		Assert.True(player.GetComponent<Animator>().IsTriggerSet("HoldablePickup"));
		player.SendMessage("PickupHoldableCallback");
		Assert.Equal(player.locators.rHand, crate.transform.parent);
		Assert.True(crate.isKinematic);
		Assert.False(crate.GetComponent<BoxCollider>().enabled);
		Engine.RunFor(1.2f);
		return player;
	}

	[Fact]
	public void HoldableIsCarriedAndDroppedWithUse()
	{
		EnterLevel();
		Rigidbody crate = Crate();
		Engine.Run(1);
		Player player = PickUp(crate);

		WalkTo(8f);
		float carriedTo = crate.transform.position.z;
		Press("Use");
		bool heldUntilTheClipLetsGo = crate.transform.parent == player.locators.rHand;
		player.SendMessage("DropHoldableCallback");
		Engine.RunFor(1f);

		Assert.True(carriedTo > 8f);
		Assert.True(player.GetComponent<Animator>().IsTriggerSet("HoldableDrop"));
		Assert.True(heldUntilTheClipLetsGo);
		Assert.Null(crate.transform.parent);
		Assert.False(crate.isKinematic);
		Assert.True(crate.GetComponent<BoxCollider>().enabled);
		Assert.Equal(0.5f, crate.transform.position.y, 1);
	}

	[Fact]
	public void AttackThrowsTheHoldableAhead()
	{
		EnterLevel();
		Rigidbody crate = Crate();
		Engine.Run(1);
		Player player = PickUp(crate);
		Vector3 from = crate.transform.position;

		Press("Attack");
		player.SendMessage("ThrowHoldableCallback");
		Engine.RunFor(0.3f);

		Assert.True(player.GetComponent<Animator>().IsTriggerSet("HoldableThrow"));
		Assert.Null(crate.transform.parent);
		Assert.True(Vector3.Dot(crate.transform.position - from, player.transform.forward) > 4f);
	}
}

/// <summary>The tile maze, stepped on tile by tile.</summary>
public class TileMazeTests : LevelPlayTest
{
	/// <summary>A maze of three floor tiles in a row ahead, a space between each, that shows the reward when solved.</summary>
	static TileMazeTile[] Maze(GameObject reward)
	{
		TileMazeTile[] tiles = new TileMazeTile[3];
		Engine.Build(() =>
		{
			TileMaze maze = global::Make.Object<TileMaze>(null, "Maze");
			maze.traps = new Trap[] { Show(reward) };
			for (int i = 0; i < tiles.Length; i++)
			{
				GameObject tile = global::Make.Object(maze.transform, "Tile" + i, typeof(MeshRenderer), typeof(BoxCollider), typeof(TileMazeTile));
				tile.transform.position = new Vector3(0f, 0.1f, 3f + 3f * i);
				tile.transform.localScale = new Vector3(2f, 0.2f, 2f);
				tile.GetComponent<BoxCollider>().isTrigger = true;
				tiles[i] = tile.GetComponent<TileMazeTile>();
				tiles[i].tileOff = Color.white;
				tiles[i].tileOn = Color.green;
				tiles[i].tileBroken = Color.red;
				tiles[i].onEmissiveStr = 2f;
			}
		});
		return tiles;
	}

	static Color Tint(TileMazeTile tile)
	{
		return tile.GetComponent<Renderer>().material.GetColor("_EmissiveTint");
	}

	[Fact]
	public void SteppingEveryTileOnceSolvesTheMaze()
	{
		EnterLevel();
		GameObject reward = new GameObject("Reward");
		TileMazeTile[] tiles = Maze(reward);

		WalkTo(4f);
		bool firstLit = tiles[0].steppedOn && Tint(tiles[0]).Equals(Color.green), lastLit = tiles[2].steppedOn, solvedEarly = reward.activeSelf;
		WalkTo(10f);

		Assert.True(firstLit);
		Assert.False(lastLit);
		Assert.False(solvedEarly);
		Assert.True(reward.activeSelf);
		Assert.All(tiles, tile => Assert.True(tile.solved));
		Assert.All(tiles, tile => Assert.Equal(0f, tile.GetComponent<Renderer>().material.GetFloat("_EmissiveStr")));
	}

	[Fact]
	public void SteppingALitTileAgainBreaksEveryTileUntilTheReset()
	{
		EnterLevel();
		GameObject reward = new GameObject("Reward");
		TileMazeTile[] tiles = Maze(reward);
		WalkTo(2.5f);

		Press("Jump");
		Engine.RunFor(1.5f);
		bool allBroken = System.Array.TrueForAll(tiles, tile => tile.broken && Tint(tile).Equals(Color.red));
		Engine.RunFor(2.5f);

		Assert.True(allBroken);
		Assert.False(reward.activeSelf);
		Assert.All(tiles, tile => Assert.False(tile.broken || tile.steppedOn));
		Assert.All(tiles, tile => Assert.Equal(Color.white, Tint(tile)));
	}
}
