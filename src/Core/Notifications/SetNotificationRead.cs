/*
 * Marks its configured notifications as read through the refresher half a second after Start, and
 * again after each notifications-received event while the component is active and enabled.
 */
using System.Collections;

using UnityEngine;

using Core.Utils;

namespace Core.Notifications {

    public class SetNotificationRead : RequestBaseBehaviour {

        public const string PREFAB_NAME = "SetNotificationRead";

        [SerializeField]
        Notification[] m_notifications;

        protected override void Awake() {
            base.Awake();

            NotificationEvents.GotNotifications += HandleGotNotifications;
        }

        protected override void OnDestroy() {
            base.OnDestroy();

            NotificationEvents.GotNotifications -= HandleGotNotifications;
        }

        protected override void Start() {
            base.Start();
            StartCoroutine( WaitAndClearNotifications() );
        }

        void HandleGotNotifications() {
            // Unity cannot start a coroutine on an inactive object, so events that arrive while
            // disabled are skipped.
            if( this.isActiveAndEnabled ) {
                StartCoroutine( WaitAndClearNotifications() );
            }
        }

        IEnumerator WaitAndClearNotifications() {
            // Several events within the delay start separate coroutines, and each marks the same
            // notifications.
            yield return new WaitForSeconds( 0.5f );

            NotificationRefresher.Instance.SetNotificationsRead( m_notifications );
        }
    }
}
