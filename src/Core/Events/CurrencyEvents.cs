/*
 * Static event that passes the new currency value to subscribers, raised only when at least one
 * subscriber exists.
 */
using System;

namespace Core.Events
{
	public class CurrencyEvents
	{
		public static event Action<int> CurrencyUpdated;

		public static void SendEventCurrencyUpdate(int newValue)
		{
			if(CurrencyUpdated != null)
			{
				CurrencyUpdated(newValue);
			}
		}
	}
}
