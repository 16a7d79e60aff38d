// Stand-in for the Rewired asset's Rewired.Player (with Player.ControllerHelper and its MapHelper): answers the game's
// button and axis queries from the input HostInput feeds, frame by frame.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
	/// <summary>
	/// A player's input actions, read by name. The buttons and axes are fed by HostInput.
	/// </summary>
	public class Player
	{
		/// <summary>The frames a button is down in: from its first frame through its last (int.MaxValue while held).</summary>
		internal struct Span
		{
			internal int from, until;
		}

		internal readonly Dictionary<string, Span> buttons = new Dictionary<string, Span>();
		internal readonly Dictionary<string, float> axes = new Dictionary<string, float>();

		internal Player()
		{
			controllers = new ControllerHelper();
		}

		/// <summary>The player's controllers and their maps.</summary>
		public ControllerHelper controllers { get; private set; }

		/// <summary>The axis value fed for the action; 1 for a button action while it is down, otherwise 0.</summary>
		public float GetAxis(string actionName)
		{
			float value;
			if (axes.TryGetValue(actionName, out value) && value != 0f)
				return value;
			return GetButton(actionName) ? 1f : 0f;
		}

		/// <summary>Whether the button is down this frame.</summary>
		public bool GetButton(string actionName)
		{
			Span span;
			int frame = Engine.frameCount;
			return buttons.TryGetValue(actionName, out span) && span.from <= frame && frame <= span.until;
		}

		/// <summary>Whether the button went down this frame (its first frame down).</summary>
		public bool GetButtonDown(string actionName)
		{
			Span span;
			return buttons.TryGetValue(actionName, out span) && span.from == Engine.frameCount;
		}

		internal void Clear()
		{
			buttons.Clear();
			axes.Clear();
			controllers.lastActive = new Controller(HostInput.DefaultController);
			controllers.maps.enabled.Clear();
		}

		/// <summary>
		/// The controllers assigned to the player.
		/// </summary>
		public sealed class ControllerHelper
		{
			internal Controller lastActive = new Controller(HostInput.DefaultController);

			internal ControllerHelper()
			{
				maps = new MapHelper();
			}

			/// <summary>The player's controller maps.</summary>
			public MapHelper maps { get; private set; }

			/// <summary>The controller that last gave input (the keyboard unless HostInput says otherwise).</summary>
			public Controller GetLastActiveController()
			{
				return lastActive;
			}

			/// <summary>
			/// The player's controller maps, switched on and off by category. The state is kept; input is not gated by it.
			/// </summary>
			public sealed class MapHelper
			{
				/// <summary>Whether the maps of each category id were last enabled.</summary>
				internal readonly Dictionary<int, bool> enabled = new Dictionary<int, bool>();

				internal MapHelper()
				{
				}

				public void SetMapsEnabled(bool state, int categoryId)
				{
					enabled[categoryId] = state;
				}
			}
		}
	}
}
