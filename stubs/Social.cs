// Stand-in for Unity's Social API (UnityEngine.Social, UnityEngine.SocialPlatforms): the platform the game activates (Play Games), and the sign-in service's local player, scores and achievements kept in memory.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
        Texture2D image { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        void Authenticate(Action<bool> callback);
        bool authenticated { get; }
    }

    public interface IAchievement
    {
        string id { get; }
        bool completed { get; }
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void ReportScore(long score, string board, Action<bool> callback);
        void LoadAchievements(Action<IAchievement[]> callback);
        void ShowAchievementsUI();
        void ShowLeaderboardUI();
    }

    // The stand-in player: signing in succeeds whenever the network is reachable.
    internal sealed class LocalPlayer : ILocalUser
    {
        public string userName
        {
            get { return "LocalPlayer"; }
        }

        public string id
        {
            get { return "g00000000000000000001"; }
        }

        public Texture2D image
        {
            get { return null; }
        }

        public bool authenticated { get; internal set; }

        // The service answers on a later frame, as the plugin's sign-in does, never inside the call.
        public void Authenticate(Action<bool> callback)
        {
            Host.NextFrame(() =>
            {
                authenticated = Application.internetReachability != NetworkReachability.NotReachable;
                if (callback != null)
                {
                    callback(authenticated);
                }
            });
        }
    }

    internal sealed class LocalAchievement : IAchievement
    {
        internal LocalAchievement(string id, double percentCompleted)
        {
            this.id = id;
            this.percentCompleted = percentCompleted;
        }

        public string id { get; private set; }
        internal double percentCompleted { get; private set; }

        public bool completed
        {
            get { return percentCompleted >= 100.0; }
        }
    }

    // The sign-in service's records: best score per leaderboard, progress per achievement (every
    // achievement defined for the game starts at 0).
    internal sealed class LocalSocialService
    {
        internal readonly LocalPlayer player = new LocalPlayer();
        private readonly Dictionary<string, long> bestScores = new Dictionary<string, long>();
        private readonly Dictionary<string, double> progress = new Dictionary<string, double>();

        internal LocalSocialService(IEnumerable<string> definedAchievements)
        {
            foreach (string id in definedAchievements)
            {
                progress[id] = 0.0;
            }
        }

        internal void ReportProgress(string achievementID, double percent, Action<bool> callback)
        {
            bool ok = player.authenticated && !string.IsNullOrEmpty(achievementID);
            if (ok)
            {
                double old;
                progress.TryGetValue(achievementID, out old);
                progress[achievementID] = Math.Max(old, percent);
            }
            if (callback != null)
            {
                callback(ok);
            }
        }

        internal void ReportScore(long score, string board, Action<bool> callback)
        {
            bool ok = player.authenticated && !string.IsNullOrEmpty(board);
            if (ok)
            {
                long old;
                if (!bestScores.TryGetValue(board, out old) || score > old)
                {
                    bestScores[board] = score;
                }
            }
            if (callback != null)
            {
                callback(ok);
            }
        }

        internal void LoadAchievements(Action<IAchievement[]> callback)
        {
            List<IAchievement> list = new List<IAchievement>();
            if (player.authenticated)
            {
                foreach (KeyValuePair<string, double> entry in progress)
                {
                    list.Add(new LocalAchievement(entry.Key, entry.Value));
                }
            }
            if (callback != null)
            {
                callback(list.ToArray());
            }
        }

        // The screens list each achievement's progress and each board's best score, one a line.
        internal void ShowAchievementsUI()
        {
            Debug.Log("[play games] achievements UI");
            foreach (KeyValuePair<string, double> entry in progress)
            {
                Debug.Log("[play games] achievement " + entry.Key + ": " + entry.Value.ToString("0.#") + "%");
            }
        }

        internal void ShowLeaderboardUI()
        {
            Debug.Log("[play games] leaderboard UI");
            foreach (KeyValuePair<string, long> entry in bestScores)
            {
                Debug.Log("[play games] leaderboard " + entry.Key + ": " + entry.Value);
            }
        }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        private static ISocialPlatform active;

        internal static void Forget()
        {
            active = null;
            GooglePlayGames.PlayGamesPlatform.Forget();
        }

        // The game activates Play Games before it calls anything here.
        public static ISocialPlatform Active
        {
            // Unity's Active falls back to a built-in platform and has a public setter; this one
            // starts null and is set only inside this assembly, so every member below throws
            // NullReferenceException until something sets it.
            get { return active; }
            internal set { active = value; }
        }

        public static ILocalUser localUser
        {
            get { return Active.localUser; }
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Active.ReportProgress(achievementID, progress, callback);
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Active.ReportScore(score, board, callback);
        }

        public static void LoadAchievements(Action<IAchievement[]> callback)
        {
            Active.LoadAchievements(callback);
        }

        public static void ShowAchievementsUI()
        {
            Active.ShowAchievementsUI();
        }

        public static void ShowLeaderboardUI()
        {
            Active.ShowLeaderboardUI();
        }
    }
}
