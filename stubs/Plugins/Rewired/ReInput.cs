// Stand-in for the Rewired asset's Rewired.ReInput: hands out the one player and raises controller disconnects that HostInput feeds.
using System;

namespace Rewired
{
	/// <summary>
	/// The entry point to Rewired's input: the players and the controller status events.
	/// </summary>
	public static class ReInput
	{
		/// <summary>Set while an InputManager is live (Rewired is initialised).</summary>
		internal static bool isReady;

		/// <summary>Raised when a controller is disconnected (HostInput.Disconnect).</summary>
		public static event Action<ControllerStatusChangedEventArgs> ControllerDisconnectedEvent;

		/// <summary>The players Rewired knows.</summary>
		public static PlayerHelper players { get; } = new PlayerHelper();

		internal static void RaiseDisconnected(ControllerStatusChangedEventArgs args)
		{
			Action<ControllerStatusChangedEventArgs> handler = ControllerDisconnectedEvent;
			if (handler != null)
				handler(args);
		}

		internal static void ClearEvents()
		{
			ControllerDisconnectedEvent = null;
		}

		/// <summary>
		/// Looks players up by id. The game has one player, so every id gives it.
		/// </summary>
		public sealed class PlayerHelper
		{
			internal readonly Player player = new Player();

			internal PlayerHelper()
			{
			}

			public Player GetPlayer(int playerId)
			{
				return player;
			}
		}
	}
}
