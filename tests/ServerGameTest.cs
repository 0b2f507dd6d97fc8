using System;
using System.Diagnostics;
using System.Threading;
using GameServerStandIn;
using UnityEngine;
using Xunit;

namespace Plinko.Tests
{
    /// <summary>A test with the game server stand-in of its own, on a free port.</summary>
    public abstract class ServerGameTest : GameTest
    {
        protected readonly GameServer m_server = new GameServer(GameServer.FreePort());

        protected ServerGameTest()
        {
            Environment.SetEnvironmentVariable("PLINKO_SERVER_URL", m_server.Url);
        }

        public override void Dispose()
        {
            base.Dispose();
            m_server.Dispose();
            Environment.SetEnvironmentVariable("PLINKO_SERVER_URL", null);
        }

        /// <summary>Runs frames, letting the HTTP calls finish, until the condition holds (at most 10 s).</summary>
        protected static void RunUntil(Func<bool> condition)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition() && watch.Elapsed < TimeSpan.FromSeconds(10))
            {
                Engine.Frame(Engine.FrameTime);
                Thread.Sleep(1);
            }
            Assert.Empty(Engine.Exceptions);
            Assert.True(condition());
        }
    }
}
