// Stand-in for the Unity engine (stubs/): the social platform; nothing is drawn or heard, nobody is signed in, achievement progress is only recorded.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        private static readonly Dictionary<string, double> reports = new Dictionary<string, double>();
        private static readonly LocalUser user = new LocalUser();

        public static ILocalUser localUser { get { return user; } }

        // Host-readable: the last progress reported per achievement id.
        public static IReadOnlyDictionary<string, double> reportedProgress { get { return reports; } }

        // Host hook: forgets all reported progress.
        public static void ResetReports()
        {
            reports.Clear();
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            reports[achievementID] = progress;
            if (callback != null)
            {
                callback(true);
            }
        }

        // Calls back with the reported achievements; one is completed at 100 or more.
        public static void LoadAchievements(Action<IAchievement[]> callback)
        {
            List<IAchievement> achievements = new List<IAchievement>();
            foreach (KeyValuePair<string, double> entry in reports)
            {
                achievements.Add(new ReportedAchievement(entry.Key, entry.Value >= 100.0));
            }
            if (callback != null)
            {
                callback(achievements.ToArray());
            }
        }

        private class ReportedAchievement : IAchievement
        {
            public ReportedAchievement(string id, bool completed)
            {
                this.id = id;
                this.completed = completed;
            }

            public string id { get; set; }
            public bool completed { get; private set; }
        }

        // Nobody is signed in: authentication always fails.
        private class LocalUser : ILocalUser
        {
            public string userName { get { return ""; } }
            public string id { get { return "0"; } }
            public bool underage { get { return false; } }
            public bool authenticated { get { return false; } }

            public void Authenticate(Action<bool> callback)
            {
                if (callback != null)
                {
                    callback(false);
                }
            }
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        void Authenticate(Action<bool> callback);
        bool authenticated { get; }
        bool underage { get; }
    }

    public interface IAchievement
    {
        string id { get; set; }
        bool completed { get; }
    }
}
