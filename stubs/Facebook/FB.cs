// Stands in for the Facebook SDK (Facebook.Unity.FB): never initialised; app events are kept.
using System.Collections.Generic;

namespace Facebook.Unity
{
    public static class FB
    {
        // FB.Init is not stood in for, so the SDK is never initialised.
        public static bool IsInitialized => false;
        /// <summary>App events logged, in order.</summary>
        public static readonly List<(string logEvent, float? valueToSum, Dictionary<string, object> parameters)> LoggedEvents = new List<(string, float?, Dictionary<string, object>)>();

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null) =>
            LoggedEvents.Add((logEvent, valueToSum, parameters));

        internal static void Reset() => LoggedEvents.Clear();
    }
}
