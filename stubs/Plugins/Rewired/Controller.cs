// Stand-in for the Rewired asset's Rewired.Controller and Rewired.ControllerStatusChangedEventArgs: a controller is only its name.
using System;

namespace Rewired
{
	/// <summary>
	/// An input device (keyboard, mouse, joystick), known here by name.
	/// </summary>
	public class Controller
	{
		internal Controller(string name)
		{
			this.name = name;
		}

		public string name { get; private set; }
	}

	/// <summary>
	/// The controller whose connection changed, given to ReInput's status events.
	/// </summary>
	public class ControllerStatusChangedEventArgs : EventArgs
	{
		internal ControllerStatusChangedEventArgs(string name)
		{
			this.name = name;
		}

		public string name { get; private set; }
	}
}
