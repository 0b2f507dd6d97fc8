
/*
 * Static events for the system back press and the Facebook account swap. Each has a Send method
 * that raises it only if subscribers exist.
 */
namespace Core.Events
{
	public class GeneralEvents
	{
		public delegate void GameEvent();
		
		public static event GameEvent SystemBackPressed;
		public static event GameEvent FacebookAccountSwapped;
		
		public static void SendSystemBackPressedEvent()
		{
			if(SystemBackPressed != null)
			{
				SystemBackPressed();
			}
		}

		public static void SendFacebookAccountSwappedEvent()
		{
			if(FacebookAccountSwapped != null)
			{
				FacebookAccountSwapped();
			}
		}
	}
}
