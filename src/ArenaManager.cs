/*
 * Picks a random ArenaRoom each time the elevator finishes loading and sets difficulty from how
 * long the last room took. It then hands control to ArenaElevator.UnloadingInit.
 */
using UnityEngine;

public class ArenaManager : MonoBehaviour 
{
	public static ArenaManager instance;
	public static ArenaRoom currentRoom;
	static ArenaDifficulty currentDifficulty;

	int roomsCleared;
	[HideInInspector]
	public float timeInRoom;

	void Awake()
	{
		instance = this;
	}

	void Start()
	{
		currentDifficulty = ArenaDifficulty.easy;
		// Start runs after every scene object's Awake, so ArenaRoom.rooms and
		// ArenaElevator.instance are already filled.
		NextRoom();
	}

	void OnDestroy()
	{
		// The room list is static and survives scene loads, so it is emptied here to avoid holding
		// destroyed rooms.
		ArenaRoom.rooms.Clear();
	}

	public void NextRoom()
	{
		roomsCleared ++;
		RecalculateDifficulty();
		currentRoom = ArenaRoom.rooms[Random.Range(0, ArenaRoom.rooms.Count)];
		currentRoom.Init(currentDifficulty);
		ArenaElevator.instance.UnloadingInit();
	}

	void RecalculateDifficulty()
	{
		// Slower clears ease the next room: 90 seconds gives medium, 150 gives easy and 30 gives
		// hard.
		if (timeInRoom > 120)
			currentDifficulty = ArenaDifficulty.easy;
		else if (timeInRoom > 60)
			currentDifficulty = ArenaDifficulty.medium;
		else
			currentDifficulty = ArenaDifficulty.hard;
		
		timeInRoom = 0;
	}
}
