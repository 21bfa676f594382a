// Stands in for the Facebook SDK (Facebook.Unity.FB): Init completes at once; app events are kept and logged.
using System.Collections.Generic;
using System.Linq;

namespace Facebook.Unity
{
    public static class FB
    {
        public static bool IsInitialized { get; private set; }
        /// <summary>App events logged, in order.</summary>
        public static readonly List<(string logEvent, float? valueToSum, Dictionary<string, object> parameters)> LoggedEvents = new List<(string, float?, Dictionary<string, object>)>();

        public static void Init() => IsInitialized = true;

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            LoggedEvents.Add((logEvent, valueToSum, parameters));
            UnityEngine.Debug.Log("Facebook app event " + logEvent + (parameters == null ? "" : " " + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value))));
        }

        internal static void Reset() { IsInitialized = false; LoggedEvents.Clear(); }
    }
}
