/*
 * A Provider with an empty body in every override. Each session and event call accepts its
 * arguments, ignores them and does no work.
 */
using System.Collections;
using UnityEngine;

namespace Core.Analytics
{
    public class DeltaDNAProvider : Provider
    {

        public DeltaDNAProvider() {}

        public override void StartSession() { }

        public override void FlushSession() { }

        public override void LogAdEvent(string eventName) { }

        public override void LogEvent(string eventName, Hashtable parameters) { }

        public override void LogErrorEvent(string eventName, string errorDescription) { }

        public override void StartTimedEvent(string eventName, Hashtable parameters) { }

        public override void StopTimedEvent(string eventName) { }
    }
}
