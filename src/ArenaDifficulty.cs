/// <summary>
/// Arena mode difficulty, passed to ArenaRoom.Init.
/// </summary>
public enum ArenaDifficulty
{
	easy,
	medium,
	hard
}
