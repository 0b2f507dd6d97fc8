
/*
 * Static event for a fetched inventory, raised through a null check so it is skipped when nothing
 * subscribes.
 */
namespace Core.Events
{
	public class InventoryEvents
	{
		public delegate void BasicEvent();

		public static event BasicEvent InventoryFetched;

		public static void SendInventoryFetchedEvent()
		{
			if(InventoryFetched != null)
			{
				InventoryFetched();
			}
		}
	}
}
