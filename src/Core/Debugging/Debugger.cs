/*
 * Formats messages with an optional channel-name prefix and sends them to Unity's console at one
 * of three severities. Channel names are the names of an enum, indexed by the channel's int value:
 * SharedSystems.Systems at first, and the enum passed to Init after that. Warning, Error and
 * Assert all go through the three-argument Log. PrintHashTableAsServerObject walks nested tables
 * and lists recursively before logging. The small classes and enums at the end give fixed channel
 * values taken from SharedSystems.Systems.
 */
using System;
using System.Collections;
using System.Text;

namespace Core.Debugging
{
    /// <summary>
    /// The game's log. A channel is a value of the systems enum given to Init (SharedSystems.Systems);
    /// -1 or a value outside it logs without a channel name.
    /// </summary>
    public static class Debugger
    {
        public enum Severity
        {
            MESSAGE,
            WARNING,
            ERROR
        }

        public static class Channel
        {
            public const int Evrario = (int)SharedSystems.Systems.EVRARIO;
        }

        /// <summary>
        /// Enum.GetNames orders names by their values, so index n holds the name of value n only
        /// when the members run 0, 1, 2 and so on without gaps.
        /// </summary>
        private static string[] s_channelNames = Enum.GetNames(typeof(SharedSystems.Systems));

        public static void Init(Type systemsEnum, object filter)
        {
            // Replaces the name table, so channels logged after this are named from systemsEnum.
            s_channelNames = Enum.GetNames(systemsEnum);
        }

        public static void Log(string message, int channel = 0)
        {
            Log(message, Severity.MESSAGE, channel);
        }

        public static void Log(string message, Severity severity, int channel)
        {
            // Example: with names CORE and ADS, channel 1 gives "[ADS] hello", while channel -1 or
            // 2 gives plain "hello".
            string text = (channel >= 0 && channel < s_channelNames.Length ? "[" + s_channelNames[channel] + "] " : "") + message;
            switch (severity)
            {
                case Severity.ERROR:
                    UnityEngine.Debug.LogError(text);
                    break;
                case Severity.WARNING:
                    UnityEngine.Debug.LogWarning(text);
                    break;
                default:
                    UnityEngine.Debug.Log(text);
                    break;
            }
        }

        public static void Warning(string message, int channel = 0)
        {
            Log(message, Severity.WARNING, channel);
        }

        public static void Error(string message, int channel = 0)
        {
            Log(message, Severity.ERROR, channel);
        }

        public static void Assert(bool condition, string message)
        {
            if (!condition)
            {
                // Channel -1 is outside every name table, so a failed assert logs without a
                // prefix.
                Error("Assert failed: " + message, -1);
            }
        }

        /// <summary>
        /// Logs a decoded JSON table as "name { key: value, ... }", nested tables and lists included.
        /// </summary>
        public static void PrintHashTableAsServerObject(Hashtable table, string name, int channel)
        {
            StringBuilder text = new StringBuilder(name).Append(' ');
            Append(text, table);
            Log(text.ToString(), channel);
        }

        /// <summary>
        /// Recurses into each Hashtable and ArrayList. Any other value is written in its own string
        /// form.
        /// </summary>
        private static void Append(StringBuilder text, object value)
        {
            Hashtable table = value as Hashtable;
            ArrayList list = value as ArrayList;
            if (table != null)
            {
                text.Append("{ ");
                foreach (DictionaryEntry entry in table)
                {
                    text.Append(entry.Key).Append(": ");
                    Append(text, entry.Value);
                    // Every entry, including the last, is followed by ", ", so a one-entry table
                    // prints as { a: 1, }. Entry order is whatever order the Hashtable enumerates
                    // in.
                    text.Append(", ");
                }
                text.Append('}');
            }
            else if (list != null)
            {
                text.Append("[ ");
                foreach (object item in list)
                {
                    Append(text, item);
                    text.Append(", ");
                }
                text.Append(']');
            }
            else
            {
                // A null value is written as the word null.
                text.Append(value ?? "null");
            }
        }
    }

    /// <summary>
    /// CoreChannel, LogFilter, DebugLogSystemFilter and DebugTags each name one
    /// SharedSystems.Systems value, so they can be used wherever a channel is expected. The two
    /// enums need an int cast first.
    /// </summary>
    public static class CoreChannel
    {
        public const int ADS = (int)SharedSystems.Systems.ADS;
    }

    public static class LogFilter
    {
        public const int Addons = (int)SharedSystems.Systems.CROSS_PROMOTION;
    }

    public enum DebugLogSystemFilter
    {
        Notification = SharedSystems.Systems.NOTIFICATIONS
    }

    public enum DebugTags
    {
        GENERAL = SharedSystems.Systems.CORE
    }
}
