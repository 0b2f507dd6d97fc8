using System.Collections;

namespace Core.Analytics
{
    /// <summary>
    /// An analytics service that the Handler hands every session and event to.
    /// </summary>
    public abstract class Provider
    {
        public abstract void StartSession();
        public abstract void FlushSession();
        public abstract void LogAdEvent(string eventName);
        public abstract void LogEvent(string eventName, Hashtable parameters);
        public abstract void LogErrorEvent(string eventName, string errorDescription);
        public abstract void StartTimedEvent(string eventName, Hashtable parameters);
        public abstract void StopTimedEvent(string eventName);
    }
}
