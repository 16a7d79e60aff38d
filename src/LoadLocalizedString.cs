using System.IO;
using System.Xml;
using UnityEngine;

/// <summary>
/// Reads a localized string from a TextAsset: an XML element with one attribute a language, named as the Language
/// (e.g. &lt;String EN="Sleep"/&gt;).
/// </summary>
public static class LoadLocalizedString
{
	/// <summary>The language the game shows.</summary>
	public static Language lang = Language.EN;

	public static string Load(TextAsset asset)
	{
		return Load(asset, lang);
	}

	/// <summary>The asset's text in the language: the first attribute of that name; null when it has none.</summary>
	public static string Load(TextAsset asset, Language language)
	{
		using (XmlReader reader = XmlReader.Create(new StringReader(asset.text)))
			while (reader.Read())
				if (reader.NodeType == XmlNodeType.Element && reader.GetAttribute(language.ToString()) != null)
					return reader.GetAttribute(language.ToString());
		return null;
	}
}
