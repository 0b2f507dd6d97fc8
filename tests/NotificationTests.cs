/*
 * Tests of in-game notification badges. PlaceBadge sets up a holder prefab for one location and
 * instantiates it, Shown reads the badge's count, and Read instantiates a SetNotificationRead for
 * the same location. The second test uses Engine.Quit and Engine.Reset to check whether unread
 * state survives a restart.
 */
using Core.Notifications;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Plinko.Tests
{
    /// <summary>
    /// In-game notification badges (J40): raised at a location, cleared by reading it.
    /// </summary>
    public class NotificationTests : GameTest
    {
        private const string LOCATION = "customise";

        /// <summary>
        /// A badge as a screen carries it: a holder for the location, whose widget clears as soon as it is read.
        /// </summary>
        private static NotificationWidget PlaceBadge()
        {
            NotificationWidget widget = Scene.Prefab<NotificationWidget>("NotificationWidget");
            Scene.Complete(widget.gameObject);
            NotificationHolder holder = Scene.Prefab<NotificationHolder>("Badge");
            Scene.Set(holder, "m_notificationWidget", widget);
            // The holder's fields are set on the prefab before it is instantiated, so the copy
            // keeps them. The badge returned is the widget found under that copy.
            Scene.Set(holder, "m_notifications", new[] { new Notification("", LOCATION) });
            Scene.Set(holder, "m_clearIstantly", true);
            NotificationWidget badge = Object.Instantiate(holder.gameObject).GetComponentInChildren<NotificationWidget>();
            Engine.Advance(0.1f);
            return badge;
        }

        /// <summary>
        /// Returns "none" while the m_notification child is inactive, otherwise the m_num text, so
        /// "2" means two unread.
        /// </summary>
        private static string Shown(NotificationWidget badge) =>
            badge.transform.Find("m_notification").gameObject.activeSelf ? badge.transform.Find("m_num").GetComponent<Text>().text : "none";

        /// <summary>
        /// The screen that shows the location's items marks them read when it opens.
        /// </summary>
        private static void Read()
        {
            SetNotificationRead read = Scene.Prefab<SetNotificationRead>("SetNotificationRead");
            Scene.Set(read, "m_notifications", new[] { new Notification("", LOCATION) });
            Object.Instantiate(read.gameObject);
            Engine.Advance(1f);
        }

        [Fact]
        public void ANotificationRaisesItsBadgeAndReadingClearsIt()
        {
            NotificationWidget badge = PlaceBadge();
            Assert.Equal("none", Shown(badge));

            // Two different ids raised at one location add up to a count of 2 on its badge.
            NotificationRefresher.Instance.SendLocalNotification("ball_red", LOCATION);
            NotificationRefresher.Instance.SendLocalNotification("ball_blue", LOCATION);
            Assert.Equal("2", Shown(badge));

            Read();
            Assert.Equal("none", Shown(badge));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void AnUnreadNotificationIsStillShownAfterARestartButNotOnceRead()
        {
            PlaceBadge();
            NotificationRefresher.Instance.SendLocalNotification("ball_red", LOCATION);
            // Quit followed by Reset stands for the app closing and starting again. The badge
            // placed afterwards is a new one, so its "1" comes from state kept across the restart.
            Engine.Quit();
            Engine.Reset();
            Assert.Equal("1", Shown(PlaceBadge()));

            Read();
            Engine.Quit();
            Engine.Reset();
            Assert.Equal("none", Shown(PlaceBadge()));
            Assert.Empty(Engine.Exceptions);
        }
    }
}
