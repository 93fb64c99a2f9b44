// Stand-in for Unity's Social API (UnityEngine.SocialPlatforms): a local platform that records and
// logs the scores reported and the boards shown, answering each report as accepted. UnityEngine.UI is only
// imported by the game, so it holds one internal type to exist.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public enum TimeScope { Today, Week, AllTime }

    public interface ISocialPlatform
    {
        void ReportScore(long score, string board, Action<bool> callback);
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void ShowLeaderboardUI(string leaderboardID, TimeScope timeScope);
        void ShowAchievementsUI();
    }

    public sealed class LocalPlatform : ISocialPlatform
    {
        // What was asked of the platform, in order ("score <board> <value>", "achievement <id> <progress>",
        // "leaderboard <id>", "achievements").
        public readonly List<string> requests = new List<string>();
        public void ReportScore(long score, string board, Action<bool> callback)
        {
            Record("score " + board + " " + score);
            callback?.Invoke(true);
        }
        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Record("achievement " + achievementID + " " + progress);
            callback?.Invoke(true);
        }
        public void ShowLeaderboardUI(string leaderboardID, TimeScope timeScope) => Record("leaderboard " + leaderboardID);
        public void ShowAchievementsUI() => Record("achievements");
        void Record(string request)
        {
            requests.Add(request);
            Debug.Log("Social: " + request);
        }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        public static ISocialPlatform Active { get; set; } = new LocalPlatform();
        public static void ReportScore(long score, string board, Action<bool> callback) => Active.ReportScore(score, board, callback);
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) => Active.ReportProgress(achievementID, progress, callback);
        public static void ShowAchievementsUI() => Active.ShowAchievementsUI();
    }
}

namespace UnityEngine.UI
{
    sealed class Namespace { }
}
