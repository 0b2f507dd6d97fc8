using System.Linq;
using Core;
using Core.Localisation;
using Core.Utils;
using UnityEngine;
using Xunit;

namespace Plinko.Tests
{
    /// <summary>
    /// Local push reminders (J41), scheduled when the app goes to the background, from the server's settings.
    /// </summary>
    public class ReminderTests : ServerTest
    {
        /// <summary>
        /// The game's settings from the stand-in, and the reminder scheduler as Bootstrap starts it.
        /// </summary>
        private static void StartWithSettings()
        {
            TextManager.Initialize();
            Start();
            RunUntil(() => PlinkoGameSettingsManager.Instance.HasSettings());
            GameSettingsUtils.Instance.Touch();
        }

        private static string[] Scheduled() =>
            LocalPushNotification.GetScheduledNotifications().Select(n => n.timeInMilliSeconds + " " + n.title + " " + n.message).ToArray();

        [Fact]
        public void GoingToTheBackgroundWithASavedEndlessRunSchedulesTheInProgressReminderAndComingBackCancelsIt()
        {
            StartWithSettings();
            MonoSingleton<SaveHelpers>.Instance.PerformEndlessSaveLevel("{\"m_round\":4}");

            Engine.Pause(true);
            Assert.Equal(new[] { "14400000 Your game is waiting! Pick up where you left off." }, Scheduled());

            Engine.Pause(false);
            Assert.Empty(Scheduled());
        }

        [Fact]
        public void WithoutASavedRunTheComeBackReminderIsScheduled()
        {
            StartWithSettings();
            Engine.Pause(true);
            Assert.Equal(new[] { "86400000 The blocks are waiting! Come back and beat your best." }, Scheduled());
            Engine.Pause(false);
        }
    }
}
