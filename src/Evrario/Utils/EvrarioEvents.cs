using System;
using EvrarioObjects;

namespace Evrario.Utils
{
	public static class EvrarioEvents
	{
		public static event Action GameSettingsUpdated;
		public static event Action ServerRecievedCountryCode;
		/// <summary>
		/// A player was created on the server for this device (its first start).
		/// </summary>
		public static event Action<Player> NewPlayer;
		/// <summary>
		/// The device's player became another account (a sign-in to an existing player).
		/// </summary>
		public static event Action<Player> PlayerSwappedAccount;
		/// <summary>
		/// The player's bank arrived from the server.
		/// </summary>
		public static event Action BankFetched;
		/// <summary>
		/// The item catalogue arrived from the server.
		/// </summary>
		public static event Action InventoryItemsFetched;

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

		public static void SendBankFetchedEvent()
		{
			if (BankFetched != null)
			{
				BankFetched();
			}
		}

		public static void SendInventoryItemsFetchedEvent()
		{
			if (InventoryItemsFetched != null)
			{
				InventoryItemsFetched();
			}
		}
	}
}
