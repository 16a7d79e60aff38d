/// <summary>
/// The three playable forms. The order matters: the form, cast to int, indexes the player prefabs and weapon lists.
/// </summary>
public enum WardenForms
{
	Tavian,
	Medeira,
	Bitt
}
