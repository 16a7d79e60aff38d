// Stand-in for Unity's UnityEngine.Sprite: a named image reference with no pixels.
namespace UnityEngine
{
	/// <summary>An image that UI and renderers would draw; it holds nothing.</summary>
	public sealed class Sprite : Object
	{
		internal Sprite(string name)
		{
			this.name = name;
		}
	}
}
