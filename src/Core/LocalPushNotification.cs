using System.Collections.Generic;

namespace Core
{
	/// <summary>
	/// Local push notifications. The operating system that shows them cannot be had here, so its
	/// part is plain: the notifications are kept as scheduled, and cancelling clears them.
	/// </summary>
	public static class LocalPushNotification
	{
		public class Scheduled
		{
			public long timeInMilliSeconds;
			public string title;
			public string message;
			public string extra;
		}

		private static readonly List<Scheduled> s_scheduled = new List<Scheduled>();

		/// <summary>
		/// Schedules a notification timeInMilliSeconds from now.
		/// </summary>
		public static void SendLocalPushNotification(long timeInMilliSeconds, string title, string message, string extra)
		{
			s_scheduled.Add(new Scheduled { timeInMilliSeconds = timeInMilliSeconds, title = title, message = message, extra = extra });
		}

		public static void CancelAllLocalNotifications()
		{
			s_scheduled.Clear();
		}

		public static List<Scheduled> GetScheduledNotifications()
		{
			return new List<Scheduled>(s_scheduled);
		}
	}
}
