using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Plinko.Tests
{
    /// <summary>
    /// Each test starts on an empty scene with its own device folder, as a new process of the app would.
    /// </summary>
    public abstract class GameTest : IDisposable
    {
        protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "plinko-test-" + Guid.NewGuid().ToString("N"));

        protected GameTest()
        {
            Environment.SetEnvironmentVariable("PLINKO_DATA_PATH", DataPath);
            Debug.quiet = true;
            Engine.Reset();
            ClearStaticEvents();
        }

        public virtual void Dispose()
        {
            Engine.Reset();
            ClearStaticEvents();
            IronSource.ResetForTest();
            Facebook.Unity.FB.SetLoggedInForTest(false);
            try { Directory.Delete(DataPath, true); } catch (IOException) { }
        }

        /// <summary>
        /// A new process starts with the game's static events empty. Without this the managers of every
        /// earlier start stay subscribed (few unsubscribe) and answer each later event again.
        /// </summary>
        protected static void ClearStaticEvents()
        {
            foreach (Type type in typeof(GameManager).Assembly.GetTypes())
                foreach (EventInfo e in type.GetEvents(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                    type.GetField(e.Name, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)?.SetValue(null, null);
        }
    }
}
