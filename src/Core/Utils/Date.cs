using System;

namespace Core.Utils
{
    /// <summary>
    /// Time since the Unix epoch, from the device clock.
    /// </summary>
    public static class Date
    {
        public static long GetEpochTime()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        public static long GetEpochTimeMills()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }
    }
}
