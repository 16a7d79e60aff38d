using System.IO;
using System.Xml;
using UnityEngine;

/// <summary>
/// A lore log the player has found, kept in the save: its title and body in the game's language, read from the
/// log's XML (&lt;Title EN="..."/&gt; and &lt;Body EN="..."/&gt;).
/// </summary>
[System.Serializable]
public class LoreLog
{
	public string title;
	public string body;

	public LoreLog(TextAsset file)
	{
		string language = LoadLocalizedString.lang.ToString();
		using (XmlReader reader = XmlReader.Create(new StringReader(file.text)))
			while (reader.Read())
				if (reader.NodeType == XmlNodeType.Element)
				{
					if (reader.Name == "Title")
						title = reader.GetAttribute(language);
					else if (reader.Name == "Body")
						body = reader.GetAttribute(language);
				}
	}
}
