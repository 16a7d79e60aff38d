// Stand-in for Unity's UnityEngine.ScriptableObject: a data object that lives outside scenes.
namespace UnityEngine
{
	/// <summary>
	/// Base class of data assets and of StateMachineBehaviour.
	/// </summary>
	public class ScriptableObject : Object
	{
	}
}
