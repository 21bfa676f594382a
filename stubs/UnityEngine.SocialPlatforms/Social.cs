// Stands in for UnityEngine.Social (Game Center / Play Games leaderboards): a local player who signs in; reported scores are kept and ShowLeaderboardUI logs them.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    class LocalPlayer : ILocalUser
    {
        public bool authenticated { get; private set; }
        public void Authenticate(Action<bool> callback) { authenticated = true; callback?.Invoke(true); }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        static LocalPlayer player = new LocalPlayer();
        static readonly List<(string board, long score)> scores = new List<(string, long)>();

        public static ILocalUser localUser => player;
        /// <summary>Scores reported by the signed-in player, in order.</summary>
        public static IReadOnlyList<(string board, long score)> ReportedScores => scores;

        // Like the platform, a player who has not signed in cannot report.
        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            if (player.authenticated) scores.Add((board, score));
            callback?.Invoke(player.authenticated);
        }

        public static void ShowLeaderboardUI()
        {
            if (scores.Count == 0) { StandIn.Engine.Log("Leaderboard: no scores"); return; }
            foreach (var g in scores.GroupBy(s => s.board))
                StandIn.Engine.Log($"Leaderboard {g.Key}: " + string.Join(", ", g.Select(s => s.score).OrderByDescending(s => s)));
        }

        internal static void Reset() { player = new LocalPlayer(); scores.Clear(); }
    }
}
