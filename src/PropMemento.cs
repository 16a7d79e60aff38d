/// <summary>
/// The saved state of a movable prop in a level (LevelSave.movableObjects).
/// </summary>
[System.Serializable]
public class PropMemento
{
}
