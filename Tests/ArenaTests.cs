using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>Arena mode, its elevator carrying the player from room to room through its doors.</summary>
public class ArenaTests : LevelPlayTest
{
	/// <summary>
	/// The ArenaScene as a designer lays it out: what every level holds, one room (entered at z 30, left at z 50) and
	/// the elevator around the player, its doors and couplings at its back (entrance) and front (exit), a trigger
	/// inside it and one just outside its exit, and an item shop to stock it with.
	/// </summary>
	static void BuildArena()
	{
		LevelScene.Build();

		Transform room = global::Make.Object<ArenaRoom>(null, "Room").transform;
		global::Make.Object(room, "InCoupling").transform.position = new Vector3(0f, 0f, 30f);
		global::Make.Object(room, "OutCoupling").transform.position = new Vector3(0f, 0f, 50f);

		GameObject elevator = global::Make.Object(null, "Elevator");
		Transform lift = elevator.transform;
		global::Make.Object(lift, "InCoupling").transform.localPosition = new Vector3(0f, 0f, -2f);
		global::Make.Object(lift, "OutCoupling").transform.localPosition = new Vector3(0f, 0f, 2f);
		global::Make.Object(lift, "PlugDoor");
		global::Make.Object(lift, "ItemShopLocator").transform.localPosition = new Vector3(1.5f, 0f, 0f);
		global::Make.Object(lift, "EntranceDoor", typeof(VerticalDoor)).transform.localPosition = new Vector3(0f, 0f, -2f);
		global::Make.Object(lift, "ExitDoor", typeof(VerticalDoor)).transform.localPosition = new Vector3(0f, 0f, 2f);
		Trigger(lift, "InternalTrigger", 0f, 3f);
		Trigger(lift, "ExternalTrigger", 4f, 2f);
		GameObject shop = Engine.BuildAsset(() => new GameObject("ItemShop"));
		global::Make.Field(elevator.AddComponent<ArenaElevator>(), "itemShopPrefabs", new[] { shop });

		global::Make.Object<ArenaManager>(null, "ArenaManager");
	}

	static void Trigger(Transform elevator, string name, float z, float length)
	{
		GameObject zone = global::Make.Object(elevator, name, typeof(BoxCollider), typeof(TriggerZone));
		zone.transform.localPosition = new Vector3(0f, 1f, z);
		zone.transform.localScale = new Vector3(3f, 2f, length);
		zone.GetComponent<BoxCollider>().isTrigger = true;
	}

	static float Height(string door)
	{
		return GameObject.Find("Elevator/" + door).transform.localPosition.y;
	}

	static float ElevatorZ
	{
		get { return ArenaElevator.instance.transform.position.z; }
	}

	[Fact]
	public void ElevatorOpensAndClosesItsDoorsAsItCarriesThePlayerBetweenRooms()
	{
		ArenaRoom.rooms.Clear();
		Scenes.Register();
		Engine.sceneBuilder = scene => BuildArena();
		SceneManager.LoadScene("ArenaScene");
		Engine.RunFor(3f);
		Player player = Player.instance;
		float deliveredTo = player.transform.position.z, exitOpen = Height("ExitDoor"), entranceShut = Height("EntranceDoor");

		WalkTo(32f);
		float exitClosing = Height("ExitDoor");
		Engine.RunFor(3.5f);
		float movedOnTo = ElevatorZ, entranceOpen = Height("EntranceDoor"), exitShut = Height("ExitDoor");
		Vector3 shop = GameObject.Find("Elevator/ItemShopLocator/ItemShop(Clone)").transform.position;

		WalkTo(52f);
		float entranceClosing = Height("EntranceDoor"), riddenFrom = player.transform.position.z;
		Engine.RunFor(3.5f);

		Assert.Equal(28f, deliveredTo, 1);
		Assert.Equal(4f, exitOpen);
		Assert.Equal(0f, entranceShut);
		Assert.InRange(exitClosing, 0.1f, 3.9f);
		Assert.Equal(52f, movedOnTo);
		Assert.Equal(4f, entranceOpen);
		Assert.Equal(0f, exitShut);
		Assert.Equal(new Vector3(1.5f, 0f, 52f), shop);
		Assert.InRange(entranceClosing, 0.1f, 3.9f);
		Assert.Equal(28f, ElevatorZ);
		Assert.Equal(riddenFrom - 24f, player.transform.position.z, 1);
		Assert.Equal(0f, Height("EntranceDoor"));
		Assert.Equal(4f, Height("ExitDoor"));
	}
}
