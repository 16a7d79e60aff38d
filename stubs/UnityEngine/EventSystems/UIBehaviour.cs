// Stand-in for Unity's UnityEngine.EventSystems.UIBehaviour: the base of UI components; nothing drawn.
namespace UnityEngine.EventSystems
{
	/// <summary>
	/// Base class of the UI components and the event system.
	/// </summary>
	public abstract class UIBehaviour : MonoBehaviour
	{
	}
}
