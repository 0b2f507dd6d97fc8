using System.Collections.Generic;
using System.IO;
using System.Linq;
using Core.Utils;
using Host;
using UI;
using UnityEngine;
using Xunit;

namespace Plinko.Tests
{
    /// <summary>
    /// Play through the host: a returning player's boot, taps on the game field and the balls' fall.
    /// </summary>
    public abstract class HostPlayTest : ServerTest
    {
        private readonly GameHost m_host = new GameHost();

        protected string Run(string command)
        {
            var output = new StringWriter();
            m_host.Execute(command.Split(' '), output);
            Assert.Empty(Engine.Exceptions);
            return output.ToString();
        }

        protected bool Click(string button) => Run("click " + button).StartsWith("clicked");

        protected void Boot() => m_host.BuildScene();

        protected static string TopScreen() => MonoSingleton<ScreenManager>.Instance.GetScreens().LastOrDefault()?.name;

        /// <summary>
        /// The app starts again on the same device and reaches the home menu.
        /// </summary>
        protected void Relaunch()
        {
            Run("quit");
            // As the host does on quit: the save sent to the server lands first.
            WWW.WaitForRequestsInFlight();
            Engine.Reset();
            ClearStaticEvents();
            Boot();
            RunUntil(() => TopScreen() == "HomeMenu(Clone)");
        }

        /// <summary>
        /// A player past the first-play tutorial, at the home menu with the settings and the levels fetched.
        /// </summary>
        protected void BootReturningPlayer()
        {
            Boot();
            RunUntil(() => PlayerHandler.Instance.HasAuthPlayer());
            MonoSingleton<SaveHelpers>.Instance.SetTutorialComplete();
            MonoSingleton<SaveHelpers>.Instance.ClearEndlessSaveLevel();
            Engine.Quit();
            Engine.Reset();
            Boot();
            RunUntil(() => PlinkoGameSettingsManager.Instance.HasSettings() && MonoSingleton<LevelManager>.Instance.GetLevels()?.Count == 3);
        }

        /// <summary>
        /// A drag down and to the left, released: the cannon fires all its balls.
        /// </summary>
        protected void Fire()
        {
            Run("touch down 500 1000");
            Run("touch move 300 700");
            Run("touch up 300 700");
            Engine.Advance(2f);
        }

        protected static List<GameObject> Balls() => GameObject.Find("Balls").transform.Cast<Transform>().Select(t => t.gameObject).ToList();

        /// <summary>
        /// A round played out: the cannon fires and every ball falls to the floor.
        /// </summary>
        protected void PlayRound()
        {
            Fire();
            Run("contact Ball(Clone)* Floor");
            Engine.Advance(1f);
        }

        protected static List<Peg> Pegs() => Object.FindObjectsOfType<Peg>().ToList();
    }
}
