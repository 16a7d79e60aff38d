// Stand-in for the Rewired asset's Rewired.InputManager: the component of the "Rewired Input Manager" prefab; it marks the input ready and survives scene loads.
using UnityEngine;

namespace Rewired
{
	/// <summary>
	/// Initialises Rewired when it wakes and keeps it across scene loads, as the prefab's manager does.
	/// </summary>
	public class InputManager : MonoBehaviour
	{
		void Awake()
		{
			ReInput.isReady = true;
			DontDestroyOnLoad(gameObject);
		}

		void OnDestroy()
		{
			ReInput.isReady = false;
		}
	}
}
