/*
 * Keeps a saved map of pending local notifications, keyed by item and holding each item's
 * location. Init loads the map and subscribes; adds go out through the AddLocalNotification event
 * and return through HandleAddLocalNotification, which stores the entry and rewrites the save.
 * Marking notifications read removes entries, raises a clear per given location, then replays the
 * survivors through the add event so listeners can rebuild.
 */
using System.Collections;
using System.Collections.Generic;

using Core.Debugging;
using Core.Utils;

namespace Core.Notifications {
	public class NotificationRefresher : MonoSingleton<NotificationRefresher> {

		Dictionary<string, Notification> m_localNotificationLocations = new Dictionary<string, Notification>();

		protected override void Init() {
			AppDelegateLoudspeaker.ReceivedRemoteNotification += HandleRemoteNotification;
			AppDelegateLoudspeaker.OpenURL += HandleOpenURL;

			NotificationEvents.AddLocalNotification += HandleAddLocalNotification;

			//read out the saved local messenger notifications
			string localNotificationString = SaveDataManager.GetString( BucketNotifications.LOCAL_NOTIFICATIONS, string.Empty );
			// A missing or empty saved string leaves the map empty; otherwise each saved key is an
			// item and its value the hashtable WriteOutLocalNotifications encoded for it.
			if( !string.IsNullOrEmpty( localNotificationString ) ) {
				Hashtable localNotificationsHashtable = JSON.JsonDecode( localNotificationString ) as Hashtable;
				foreach( string key in localNotificationsHashtable.Keys ) {
					m_localNotificationLocations[ key ] = new Notification( (Hashtable) localNotificationsHashtable[ key ] );
				}
			}
		}

		public void HandleOpenURL( string url ) {
			Debugger.Log( "HandleOpenURL: " + url, (int) DebugLogSystemFilter.Notification );
		}

		public void HandleAddLocalNotification( string item, string location ) {
			m_localNotificationLocations[ item ] = new Notification( item, location );
			WriteOutLocalNotifications();
		}

		public void HandleRemoteNotification( string payload ) {
			Debugger.Log( "HandleRemoteNotification: " + payload, (int) DebugLogSystemFilter.Notification );
		}

		/// <summary>
		/// An entry with an empty item clears every stored item at its location, while one with an
		/// item clears only that key. For stored a and b at inbox and c at shop, one notification
		/// with no item and location inbox counts 2, removes a and b, raises a clear for inbox,
		/// then replays c.
		/// </summary>
		public void SetNotificationsRead( Notification[] notifications ) {
			int count = 0;
			List<string> keysToRemove = new List<string>();
			for( int i = 0; i < notifications.Length; i++ ) {
				string location = notifications[ i ].location;
				string item = notifications[ i ].item;

				// replaces many locations
				if( string.IsNullOrEmpty(item) ) {
					// Keys are collected and removed after this loop because removing from the
					// dictionary while enumerating its keys would throw.
					foreach( string key in m_localNotificationLocations.Keys ) {
						if( m_localNotificationLocations[ key ].location == location ) {
							count++;
							keysToRemove.Add( key );
						}
					}
					for( int j = 0; j < keysToRemove.Count; j++ ) {
						m_localNotificationLocations.Remove( keysToRemove[ j ] );
					}
				}
				// one item at a location
				else {
					if( m_localNotificationLocations.ContainsKey( item ) ) {
						count++;
						m_localNotificationLocations.Remove( item );
					}
				}
			}
			if( count > 0 ) {
				for( int i = 0; i < notifications.Length; i++ ) {
					string location = notifications[ i ].location;
					NotificationEvents.SendClearNotificationsLocationDelegateEvent( location );
				}
				RefreshLocalNotifications();
			}
			// This save runs even when nothing matched.
			WriteOutLocalNotifications();
		}

		public void SendLocalNotification( string item, string location ) {
			NotificationEvents.SendAddLocalNotificationEvent( item, location );
		}

		public void RefreshLocalNotifications() {
			NotificationEvents.RefreshingNotificationsEvent();
            
			// The copy is required: each replayed add reaches HandleAddLocalNotification, which
			// writes back into m_localNotificationLocations, so enumerating the live map would
			// throw.
			Dictionary<string, Notification> localNotificationLocationsCopy = new Dictionary<string, Notification>( m_localNotificationLocations );
			Dictionary<string, Notification>.Enumerator enumerator = localNotificationLocationsCopy.GetEnumerator();
			m_localNotificationLocations.Clear();
			while( enumerator.MoveNext() ) {
				KeyValuePair<string, Notification> current = enumerator.Current;
				NotificationEvents.SendAddLocalNotificationEvent( current.Key, current.Value.location );
			}
		}

		void WriteOutLocalNotifications() {
			Hashtable localMessagesHash = new Hashtable();

			foreach( string key in m_localNotificationLocations.Keys ) {
				localMessagesHash.Add( key, m_localNotificationLocations[ key ].GetHashtable() );
			}
			string localMessengerNotificationString = JSON.JsonEncode( localMessagesHash );

			SaveDataManager.SetString( BucketNotifications.LOCAL_NOTIFICATIONS, localMessengerNotificationString );
		}
	}
}
