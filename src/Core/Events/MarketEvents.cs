
/*
 * Static event for fetched products, whose Send method raises it only if a handler is subscribed.
 */
namespace Core.Events
{
	public class MarketEvents
	{
		public delegate void ProductsFetchedDelegate();
		
		public static event ProductsFetchedDelegate ProductsFetched;

		public static void SendProductsFetchedEvent()
		{
			if(ProductsFetched != null)
			{
				ProductsFetched();
			}
		}
	}
}
