// Stand-in for Unity's UnityEngine.TextMesh: the text kept, nothing drawn.
namespace UnityEngine
{
	/// <summary>3D text; keeps its text.</summary>
	public class TextMesh : Component
	{
		public string text { get; set; } = "";
	}
}
