/*
 * Stand-in for Flurry.Analytics.Portable, an analytics service: it writes each event to the
 * console and sends nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Flurry.Analytics.Portable
{
    public static class AnalyticsApi
    {
        /// <summary>
        /// The key is only stored. Nothing in this stub reads it, so any value, even none, works.
        /// </summary>
        public static string ApiKey { get; set; }

        public static void Init(object context) => Console.Error.WriteLine("[analytics] init");

        public static void SetAppVersion(string version) => Console.Error.WriteLine("[analytics] version " + version);

        public static void SetSessionContinueTimeout(long seconds) => Console.Error.WriteLine("[analytics] session timeout " + seconds);

        public static void LogEvent(string eventId) => Console.Error.WriteLine("[analytics] " + eventId);

        public static void LogEvent(string eventId, IDictionary<string, string> parameters) =>
            Console.Error.WriteLine("[analytics] " + eventId + " " + string.Join(", ", parameters.Select(p => p.Key + p.Value)));

        public static void LogError(string errorId, Exception exception) => Console.Error.WriteLine("[analytics] error " + errorId + ": " + exception.Message);
    }
}
