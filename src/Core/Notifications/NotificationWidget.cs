/*
 * Shows a count badge, text and flag for local notifications that match its location and item
 * filters. It listens to notification events while it exists: a refresh zeroes the count, each add
 * event raises it for matching filters and redraws, and a location clear zeroes it. Enabling or
 * configuring it asks the refresher to rebuild local notifications.
 */
using UnityEngine;
using UnityEngine.UI;

using Core.Utils;

namespace Core.Notifications {

    public class NotificationWidget : BaseBehaviour {

        [SerializeField]
        Text m_num;

        [SerializeField]
        GameObject m_notification;

        [SerializeField]
        GameObject m_flag;

        // If set to true, the widget will not account for notifications of old game session
        bool m_clearInstantly;

        Notification[] m_notifications;

        /// <summary>
        /// Reset by refreshes and location clears, and raised only by matching add events.
        /// </summary>
        int m_numTotalLocal;

        protected override void Awake() {
            base.Awake();

            // These are removed in OnDestroy, so a destroyed widget gets no events.
            NotificationEvents.RefreshingNotifications += HandleRefreshingNotifications;
            NotificationEvents.AddLocalNotification += HandleAddLocalNotification;
            NotificationEvents.ClearNotificationsLocation += HandleClearNotificationsLocation;
        }

        protected override void OnDestroy() {
            base.OnDestroy();
            NotificationEvents.RefreshingNotifications -= HandleRefreshingNotifications;
            NotificationEvents.AddLocalNotification -= HandleAddLocalNotification;
            NotificationEvents.ClearNotificationsLocation -= HandleClearNotificationsLocation;
        }

        // Restore notifications from the save data
        protected override void OnEnable() {
            base.OnEnable();
            NotificationRefresher.Instance.RefreshLocalNotifications();
        }

        /// <summary>
        /// When the prefab is active, Instantiate runs OnEnable before this while m_notifications
        /// is still null, so add events are ignored; this refresh repeats it once the filters are
        /// set.
        /// </summary>
        public void Configure( Notification[] notifications, bool clearInstantly ) {
            m_notifications = notifications;
            this.m_clearInstantly = clearInstantly;

            if( m_flag != null ) {
                m_flag.SetActive( false );
            }
			
            NotificationRefresher.Instance.RefreshLocalNotifications();
        }

        /// <summary>
        /// Only the first filter with this location gets the new item.
        /// </summary>
        public void SetItemForLocation( string location, string item ) {
            if( m_notifications != null ) {
                for( int i = 0; i < m_notifications.Length; i++ ) {
                    if( m_notifications[ i ].location == location ) {
                        m_notifications[ i ].item = item;
                        break;
                    }
                }
            }
        }

        public void HandleRefreshingNotifications() {
            m_numTotalLocal = 0;

            if( m_clearInstantly ) {
                if( m_notification != null ) {
                    m_notification.SetActive( false );
                }

                if( m_flag != null ) {
                    m_flag.SetActive( false );
                }
            }
        }

        public void HandleClearNotificationsLocation( string location ) {
            if( m_notifications != null ) {
                for( int i = 0; i < m_notifications.Length; i++ ) {
                    if( m_notifications[ i ].location == location ) {
                        // Zeroes the whole count; the badge is hidden only in clear-instantly
                        // mode, and the text stays.
                        m_numTotalLocal = 0;
                        if( m_notification != null && m_clearInstantly ) {
                            m_notification.SetActive( false );
                        }
                        break;
                    }
                }
            }
        }

        public void HandleAddLocalNotification( string item, string location ) {
            if( m_notifications != null ) {
                for( int i = 0; i < m_notifications.Length; i++ ) {
                    if( m_notifications[ i ].location == location ) {
                        // An empty filter item matches any item. Each matching filter adds one, so
                        // an empty filter and an exact filter for the same location add 2 per
                        // event.
                        if( string.IsNullOrEmpty( m_notifications[ i ].item ) || m_notifications[ i ].item == item ) {
                            m_numTotalLocal++;
                        }
                    }
                }
                // Runs even when nothing matched, redrawing the text and badge from the count.
                ApplyTotal();

                if( m_flag != null ) {
                    // Otherwise a zero count leaves the flag unchanged.
                    if( m_clearInstantly && m_numTotalLocal == 0 ) {
                        m_flag.SetActive( false );
                    }
                    else if( m_numTotalLocal > 0 ) {
                        m_flag.SetActive( true );
                    }
                }
            }
        }

        void ApplyTotal() {
            // A count of 3 shows "3", and the badge shows only when the count is above zero.
            float total = m_numTotalLocal;

            if( m_num != null ) {
                m_num.text = total.ToString();
            }

            if( m_notification != null ) {
                m_notification.SetActive( total > 0 );
            }
        }
    }
}
