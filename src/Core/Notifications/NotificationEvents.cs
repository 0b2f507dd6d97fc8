/*
 * Static events act as a shared hub for notification state: any code can subscribe, and the
 * matching static Send or Refreshing method raises an event only when it has at least one
 * subscriber, logging the call under the Notification debug filter first. Handlers run
 * synchronously in subscription order on the caller's thread, so a raiser waits until every
 * handler returns.
 */
using Core.Debugging;

namespace Core.Notifications {

	public class NotificationEvents {

		public delegate void UnseenMessagesDelegate( string location, int count );
		public static event UnseenMessagesDelegate SendUnseenMessages;

		public delegate void GotNotificationsDelegate();
		public static event GotNotificationsDelegate GotNotifications;

		public delegate void RefreshingNotificationsDelegate();
		public static event RefreshingNotificationsDelegate RefreshingNotifications;

		public delegate void AddLocalNotificationDelegate( string item, string location );
		public static event AddLocalNotificationDelegate AddLocalNotification;

		public delegate void ClearNotificationsLocationDelegate( string location );
		public static event ClearNotificationsLocationDelegate ClearNotificationsLocation;

		/// <summary>
		/// With no subscriber the call does nothing, not even the log line; invoking a null event
		/// field would throw NullReferenceException instead.
		/// </summary>
		public static void SendUnseenMessagesEvent( string location, int count ) {
			if( SendUnseenMessages != null ) {
				Debugger.Log( "Event Unseen Messages Sent " + location + ", " + count, Debugger.Severity.MESSAGE, (int) DebugLogSystemFilter.Notification );
				SendUnseenMessages( location, count );
			}
		}

		public static void SendGotNotificationsEvent() {
			if( GotNotifications != null ) {
				Debugger.Log( "Got notifications", Debugger.Severity.MESSAGE, (int) DebugLogSystemFilter.Notification );
				GotNotifications();
			}
		}

		public static void RefreshingNotificationsEvent() {
			if( RefreshingNotifications != null ) {
				Debugger.Log( "Refreshing notifications", Debugger.Severity.MESSAGE, (int) DebugLogSystemFilter.Notification );
				RefreshingNotifications();
			}
		}

		/// <summary>
		/// NotificationRefresher subscribes to this event, so raising it also stores and saves the
		/// item, and its refresh re-enters this same path.
		/// </summary>
		public static void SendAddLocalNotificationEvent( string item, string location ) {
			if( AddLocalNotification != null ) {
				Debugger.Log( "AddLocalNotification", Debugger.Severity.MESSAGE, (int) DebugLogSystemFilter.Notification );
				AddLocalNotification( item, location );
			}
		}

		public static void SendClearNotificationsLocationDelegateEvent( string location ) {
			if( ClearNotificationsLocation != null ) {
				Debugger.Log( "SendClearNotificationsLocationDelegateEvent", Debugger.Severity.MESSAGE, (int) DebugLogSystemFilter.Notification );
				ClearNotificationsLocation( location );
			}
		}
	}
}
