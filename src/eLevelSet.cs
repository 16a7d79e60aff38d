/// <summary>
/// The group of levels a level or an objective belongs to. GLOBAL is 0: objectives of that set show everywhere.
/// </summary>
public enum eLevelSet
{
	GLOBAL,
	NONE,
	Intro,
	Sewers,
	Town,
	Pyramid,
	Grove,
	Factorum,
	Climb
}
