// Stands in for the GameAnalytics SDK (GameAnalyticsSDK.GameAnalytics): events are kept and logged.
using System.Collections.Generic;

namespace GameAnalyticsSDK
{
    public enum GAProgressionStatus { Undefined, Start, Complete, Fail }

    public static class GameAnalytics
    {
        public static readonly List<string> DesignEvents = new List<string>();
        public static readonly List<(GAProgressionStatus status, string progression)> ProgressionEvents = new List<(GAProgressionStatus, string)>();

        public static void NewDesignEvent(string eventName)
        {
            DesignEvents.Add(eventName);
            UnityEngine.Debug.Log("GameAnalytics design event " + eventName);
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01)
        {
            ProgressionEvents.Add((progressionStatus, progression01));
            UnityEngine.Debug.Log($"GameAnalytics progression event {progressionStatus} {progression01}");
        }

        internal static void Reset() { DesignEvents.Clear(); ProgressionEvents.Clear(); }
    }
}
