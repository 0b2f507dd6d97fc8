using System;
using EvrarioObjects;

namespace Evrario.Utils
{
	public static class EvrarioEvents
	{
		public static event Action GameSettingsUpdated;
		public static event Action ServerRecievedCountryCode;
		/// <summary>A player was created on the server for this device (its first start).</summary>
		public static event Action<Player> NewPlayer;

		public static void SendGameSettingsUpdatedEvent()
		{
			if (GameSettingsUpdated != null)
			{
				GameSettingsUpdated();
			}
		}

		public static void SendServerRecievedCountryCodeEvent()
		{
			if (ServerRecievedCountryCode != null)
			{
				ServerRecievedCountryCode();
			}
		}

		public static void SendNewPlayerEvent(Player player)
		{
			if (NewPlayer != null)
			{
				NewPlayer(player);
			}
		}
	}
}
