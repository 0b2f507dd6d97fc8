using System;
using System.Collections;
using Evrario;

namespace EvrarioRequests
{
	public static class BankRequests
	{
		/// <summary>
		/// The player's bank: the answer's hit is the Bank.
		/// </summary>
		public static void GetBank(BaseOptions options, Action<Hashtable> errorCallback, Action<ResponseObjectHandler> successCallback, Action<ResponseObjectHandler> cacheCallback)
		{
			options.Queue("GET", "bank", errorCallback, successCallback, cacheCallback);
		}

		/// <summary>
		/// The currencies: the answer's hits.
		/// </summary>
		public static void GetCurrencies(BaseOptions options, Action<Hashtable> errorCallback, Action<ResponseObjectHandler> successCallback)
		{
			options.Queue("GET", "currencies", errorCallback, successCallback);
		}
	}
}
