// Stand-in for Unity's UnityEngine.TextAsset: the text of a file under Resources.
namespace UnityEngine
{
	/// <summary>A text file loaded as an asset.</summary>
	public class TextAsset : Object
	{
		readonly string content;

		internal TextAsset(string name, string text)
		{
			this.name = name;
			content = text;
		}

		public string text
		{
			get { return content; }
		}
	}
}
