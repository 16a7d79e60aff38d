/// <summary>
/// A language of the game's text. Its name is the XML attribute that holds a line in that language.
/// </summary>
public enum Language
{
	EN
}
