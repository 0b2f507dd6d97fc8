/*
 * A scene component that, on Awake, clones its widget prefab under its own transform and hands the
 * clone its inspector-set notification filters and clear-instantly flag.
 */
using UnityEngine;

using Core.Utils;

namespace Core.Notifications {

    public class NotificationHolder : BaseBehaviour {

        public const string PREFAB_NAME = "NotificationWidget";

        // Use this class in Scene to display the notifications
        [System.Serializable]
        public struct LocationFlag {
            public Notification notification;
            public string displayTextKey;
        }

        [SerializeField]
        Notification[] m_notifications;

        [SerializeField]
        NotificationWidget m_notificationWidget;

        [SerializeField]
        bool m_clearIstantly = false;


        protected override void Awake() {
            base.Awake();

            // Instanciate a new notification widget object
            NotificationWidget notificationWidget = Object.Instantiate<NotificationWidget>( m_notificationWidget, this.transform, false );
            notificationWidget.Configure( m_notifications, m_clearIstantly );
        }
    }

}
