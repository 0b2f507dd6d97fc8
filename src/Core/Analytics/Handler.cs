using System.Collections;
using System.Collections.Generic;
using Core.Utils;
using EvrarioRequests;

namespace Core.Analytics
{
    /// <summary>
    /// Queues the game's events and hands them to the providers. FlushSession sends the queue to
    /// the game server for a known player; without one it is kept on the device
    /// (AnalyticLocalStorage) and sent once Initialize gets a player id.
    /// </summary>
    public static class Handler
    {
        /// <summary>
        /// Each queued entry is a table of the event name, its parameters, and the time in
        /// milliseconds since the epoch.
        /// </summary>
        private const string EVENT_KEY = "event";
        private const string PARAMS_KEY = "params";
        private const string TIME_KEY = "time";

        private static readonly List<Provider> s_providers = new List<Provider> { new DeltaDNAProvider(), new ApteligentProvider() };
        private static ArrayList s_queue = new ArrayList();
        private static AnalyticLocalStorage s_localStorage;
        private static string s_playerId;

        public static void Initialize(string playerId)
        {
            // Storage and provider sessions are created only on the first call. Later calls just
            // update the player id.
            if (s_localStorage == null)
            {
                s_localStorage = new AnalyticLocalStorage();
                s_localStorage.Init();
                foreach (Provider provider in s_providers)
                {
                    provider.StartSession();
                }
            }

            s_playerId = playerId;
            if (!string.IsNullOrEmpty(s_playerId))
            {
                // Each call with a non-empty id tells the storage about the user again.
                s_localStorage.GotUserID();
            }
        }

        public static void LogEvent(string eventName, Hashtable parameters)
        {
            Hashtable entry = new Hashtable();
            entry[EVENT_KEY] = eventName;
            entry[PARAMS_KEY] = parameters;
            entry[TIME_KEY] = Date.GetEpochTimeMills();
            s_queue.Add(entry);

            foreach (Provider provider in s_providers)
            {
                provider.LogEvent(eventName, parameters);
            }
        }

        public static void FlushSession()
        {
            // The providers are flushed even when the queue is empty or Initialize has not run.
            foreach (Provider provider in s_providers)
            {
                provider.FlushSession();
            }

            // Before Initialize the queue keeps growing. It is sent or saved by the first flush
            // after Initialize.
            if (s_queue.Count == 0 || s_localStorage == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(s_playerId))
            {
                s_localStorage.SaveEvents(s_queue);
            }
            else
            {
                EvrarioAnalytics.Send(new EvrarioAnalytics.AnalyticsOptions(s_queue, false), null, null);
            }
            // A new list replaces the queue, which leaves the list just given to SaveEvents or
            // Send untouched.
            s_queue = new ArrayList();
        }
    }
}
