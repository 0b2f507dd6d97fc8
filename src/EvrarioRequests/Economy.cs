using System;
using System.Collections;
using Evrario;

namespace EvrarioRequests
{
	/// <summary>
	/// Changes to the player's bank and inventory; the answers hold the changed Bank and Inventory.
	/// </summary>
	public static class Economy
	{
		/// <summary>
		/// A store purchase for the server to check with the store and apply.
		/// </summary>
		public class AppStorePurchaseOptions : BaseOptions
		{
			private readonly Hashtable m_args;

			/// <param name="restore">The purchase was made before (a restore), not just now.</param>
			public AppStorePurchaseOptions(string productDefinitionId, string receipt, bool restore, string localisedPrice, string currencyCode, string transactionId)
			{
				m_args = new Hashtable
				{
					{ "product_definition_id", productDefinitionId }, { "receipt", receipt }, { "restore", restore },
					{ "localised_price", localisedPrice }, { "currency_code", currencyCode }, { "transaction_id", transactionId }
				};
			}

			public override void UpdateArgs(Hashtable args)
			{
				foreach (DictionaryEntry arg in m_args)
				{
					args[arg.Key] = arg.Value;
				}
			}
		}

		/// <summary>
		/// Local changes to send: each a table of id, kind ("bank" or "inventory"), code and amount.
		/// </summary>
		public class MutationsOptions : BaseOptions
		{
			private readonly ArrayList m_mutations;

			public MutationsOptions(ArrayList mutations)
			{
				m_mutations = mutations;
			}

			public override void UpdateArgs(Hashtable args)
			{
				args["mutations"] = m_mutations;
			}
		}

		public static void RequestAppStorePurchase(AppStorePurchaseOptions options, Action<Hashtable> errorCallback, Action<ResponseObjectHandler> successCallback)
		{
			options.Queue("POST", "economy/appstore-purchases", errorCallback, successCallback);
		}

		/// <summary>
		/// The server applies each mutation once, and none of them if a balance would fall below 0.
		/// </summary>
		public static void RequestMutations(MutationsOptions options, Action<Hashtable> errorCallback, Action<ResponseObjectHandler> successCallback)
		{
			options.Queue("POST", "economy/mutations", errorCallback, successCallback);
		}
	}
}
