/*
 * Moves the player between arena rooms with a three-state elevator. UnloadingInit parents the
 * player and camera rig to the elevator, docks its OutCoupling against the current room's
 * InCoupling and activates the exit door. When the external trigger fires, the elevator goes idle
 * and calls LoadingInit three seconds later. LoadingInit unparents them, docks the elevator's
 * InCoupling to the room's OutCoupling, activates the entrance door and spawns a shop, while time
 * in the room is counted. When the internal trigger fires, ArenaManager.NextRoom runs three
 * seconds later, picks a room and calls UnloadingInit again.
 */
using UnityEngine;

public class ArenaElevator : MonoBehaviour 
{
	enum State
	{
		idle = 10,
		loading = 20,
		unloading = 30,
	}

	/// <summary>
	/// Set in Awake, so the last elevator to wake is the one ArenaManager.NextRoom drives.
	/// </summary>
	public static ArenaElevator instance;
	State state;

	[SerializeField]
	GameObject[] itemShopPrefabs;
	GameObject activeShop;

	Transform inCoupling;
	Transform outCoupling;
	Transform plugDoor;
	Transform shopLocator;

	VerticalDoor entranceDoor;
	VerticalDoor exitDoor;
	TriggerZone internalTrigger;
	TriggerZone externalTrigger;

	void Awake()
	{
		instance = this;

		// FindChild returns null for a missing child, so the door and trigger lookups below throw
		// if these exact child names are absent.
		inCoupling = transform.FindChild("InCoupling");
		outCoupling = transform.FindChild("OutCoupling");
		plugDoor = transform.FindChild("PlugDoor");
		shopLocator = transform.FindChild("ItemShopLocator");

		entranceDoor = transform.FindChild("EntranceDoor").GetComponent<VerticalDoor>();
		exitDoor = transform.FindChild("ExitDoor").GetComponent<VerticalDoor>();

		internalTrigger = transform.FindChild("InternalTrigger").GetComponent<TriggerZone>();
		externalTrigger = transform.FindChild("ExternalTrigger").GetComponent<TriggerZone>();
	}

	void Update()
	{
		switch(state)
		{
			case State.idle: break;
			case State.loading: LoadingUpdate(); break;
			case State.unloading: UnloadingUpdate(); break;
		}
	}

	/// <summary>
	/// The rotation is set before the position, so the pivot-to-coupling offset is measured in the
	/// new orientation. If InCoupling sits 2 units ahead of the pivot, the pivot lands 2 units
	/// behind the room's OutCoupling.
	/// </summary>
	void AttachInCoupling()
	{
		transform.rotation = ArenaManager.currentRoom.outCoupling.rotation;
		transform.position = ArenaManager.currentRoom.outCoupling.position + (transform.position - inCoupling.position);
		// The plug door is sent to the room's opposite coupling and aimed along that coupling's
		// right axis.
		plugDoor.forward = ArenaManager.currentRoom.inCoupling.right;
		plugDoor.position = ArenaManager.currentRoom.inCoupling.position;
	}

	void AttachOutCoupling()
	{
		transform.rotation = ArenaManager.currentRoom.inCoupling.rotation;
		transform.position = ArenaManager.currentRoom.inCoupling.position + (transform.position - outCoupling.position);
		plugDoor.forward = ArenaManager.currentRoom.outCoupling.right;
		plugDoor.position = ArenaManager.currentRoom.outCoupling.position;
	}

	void NextRoom()
	{
		ArenaManager.instance.NextRoom();
	}

	void SpawnNewItemShop()
	{
		// Only one shop exists at a time; the previous elevator visit's shop is destroyed first.
		if (activeShop)
			Destroy(activeShop);

		// The integer Random.Range excludes its upper bound, so every index is reachable; an empty
		// array makes the index out of range.
		activeShop = Instantiate(itemShopPrefabs[Random.Range(0, itemShopPrefabs.Length)], shopLocator.position, shopLocator.rotation) as GameObject;
		// Parenting to the locator keeps the shop riding along when the elevator is redocked.
		activeShop.transform.parent = shopLocator;
	}

	void IdleInit()
	{
		state = State.idle;
	}
	
	public void LoadingInit()
	{
		// The player and camera are detached before AttachInCoupling moves the elevator, so they
		// stay in the room instead of jumping with it.
		Player.instance.transform.parent = null;
		CamRig.instance.transform.parent = null;

		AttachInCoupling();
		entranceDoor.Activate();

		SpawnNewItemShop();

		state = State.loading;
	}
	
	public void LoadingUpdate()
	{
		// This accumulated time is what ArenaManager.RecalculateDifficulty reads and resets.
		ArenaManager.instance.timeInRoom += Time.deltaTime;
		
		if (internalTrigger.activated)
		{
			entranceDoor.Deactivate();
			Invoke("NextRoom", 3);
			// Going idle stops this check from repeating every frame while the trigger stays
			// active, which would otherwise queue many NextRoom calls.
			IdleInit();
		}
	}

	public void UnloadingInit()
	{	
		// Parenting first means the repositioning in AttachOutCoupling carries the player and
		// camera with the elevator.
		Player.instance.transform.parent = transform;
		CamRig.instance.transform.parent = transform;

		AttachOutCoupling();
		exitDoor.Activate();

		state = State.unloading;
	}

	public void UnloadingUpdate()
	{	
		if (externalTrigger.activated) 
		{
			exitDoor.Deactivate();
			Invoke("LoadingInit", 3);
			IdleInit();
		}
	}
}
