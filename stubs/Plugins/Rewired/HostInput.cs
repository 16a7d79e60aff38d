// Part of the Rewired stand-in, not Rewired's API: the host program and the tests feed the player's input actions
// (Rewired's action names: MoveX, MoveY, Jump, Use, Attack, ...) and controller events through this class.
namespace Rewired
{
	/// <summary>
	/// Feeds the one Rewired player's buttons and axes. Input fed between frames takes effect in the next frame
	/// (UnityEngine.Engine.Step): a button fed there is "down" in exactly that frame.
	/// </summary>
	public static class HostInput
	{
		/// <summary>The controller named last active until SetLastActiveController says otherwise (CamRig's mouse path).</summary>
		internal const string DefaultController = "Keyboard";

		static Player player
		{
			get { return ReInput.players.player; }
		}

		/// <summary>Holds the button down from the next frame until Release (a button already down stays down, with no new press).</summary>
		public static void Hold(string action)
		{
			Player.Span span;
			int next = UnityEngine.Engine.frameCount + 1;
			if (!player.buttons.TryGetValue(action, out span) || span.until < next)
				span.from = next;
			span.until = int.MaxValue;
			player.buttons[action] = span;
		}

		/// <summary>Releases the button: it is up from the next frame.</summary>
		public static void Release(string action)
		{
			Player.Span span;
			if (!player.buttons.TryGetValue(action, out span))
				return;
			span.until = UnityEngine.Engine.frameCount;
			if (span.until < span.from)
				player.buttons.Remove(action);
			else
				player.buttons[action] = span;
		}

		/// <summary>Presses the button for the next frame only; it is released after it. A button already down is left as it is.</summary>
		public static void Press(string action)
		{
			Player.Span span;
			int next = UnityEngine.Engine.frameCount + 1;
			if (!player.buttons.TryGetValue(action, out span) || span.until < next)
				player.buttons[action] = new Player.Span { from = next, until = next };
		}

		/// <summary>Sets the axis value GetAxis gives until it is set again (0 clears it).</summary>
		public static void SetAxis(string action, float value)
		{
			player.axes[action] = value;
		}

		/// <summary>Disconnects the named controller: raises ReInput.ControllerDisconnectedEvent.</summary>
		public static void Disconnect(string controllerName)
		{
			ReInput.RaiseDisconnected(new ControllerStatusChangedEventArgs(controllerName));
		}

		/// <summary>Names the controller that last gave input ("Keyboard" and "Mouse" select CamRig's mouse handling).</summary>
		public static void SetLastActiveController(string name)
		{
			player.controllers.lastActive = new Controller(name);
		}

		/// <summary>Releases everything, clears the axes, map states and event handlers, and makes the keyboard last active.</summary>
		public static void Reset()
		{
			player.Clear();
			ReInput.ClearEvents();
		}
	}
}
