/// <summary>
/// Achievement ids, unlocked through CheevoManager.UnlockAchievement.
/// </summary>
public enum eAchievements
{
}
