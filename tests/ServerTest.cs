using System;
using System.Diagnostics;
using System.Threading;
using Core.Utils;
using GameServerStandIn;
using PlinkoServerObject;
using UnityEngine;
using Xunit;

namespace Plinko.Tests
{
    /// <summary>
    /// A test with the server stand-in started on a free port and the game pointed at it.
    /// </summary>
    public abstract class ServerTest : GameTest
    {
        protected readonly GameServer m_server = new GameServer(GameServer.FreePort());

        protected ServerTest()
        {
            Environment.SetEnvironmentVariable("PLINKO_SERVER_URL", m_server.Url);
        }

        public override void Dispose()
        {
            base.Dispose();
            m_server.Dispose();
            Environment.SetEnvironmentVariable("PLINKO_SERVER_URL", null);
        }

        /// <summary>
        /// Runs frames, letting the HTTP calls finish, until the condition holds (at most 10 s).
        /// </summary>
        protected static void RunUntil(Func<bool> condition)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition() && watch.Elapsed < TimeSpan.FromSeconds(10))
            {
                Engine.Frame(Engine.FrameTime);
                Thread.Sleep(1);
            }
            Assert.True(condition());
            Assert.Empty(Engine.Exceptions);
        }

        /// <summary>
        /// What Bootstrap starts of the server side: the server, the settings and the player.
        /// </summary>
        protected static void Start()
        {
            PlinkoServer.Instance.Touch();
            PlinkoGameSettingsManager.Instance.Touch();
            PlayerHandler.Instance.Touch();
        }

        protected static void StartWithPlayer()
        {
            Start();
            RunUntil(() => !string.IsNullOrEmpty(PlinkoServer.Instance.AuthDetails.authToken));
        }
    }
}
