// Stand-in for Unity's Social API and its leaderboard service: a local one that keeps the best score per board.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }
}

namespace UnityEngine
{
    public static class Social
    {
        class LocalUser : ILocalUser
        {
            public bool authenticated { get; private set; }
            public void Authenticate(Action<bool> callback) { authenticated = true; callback(true); }
        }

        static readonly ILocalUser user = new LocalUser();
        /// <summary>The best score reported to each board id.</summary>
        public static readonly SortedDictionary<string, long> boards = new SortedDictionary<string, long>();

        public static ILocalUser localUser { get { return user; } }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            if (!boards.TryGetValue(board, out long best) || score > best) boards[board] = score;
            if (!Debug.quiet) Console.WriteLine("[leaderboard] " + board + " reported " + score);
            callback(true);
        }

        public static void ShowLeaderboardUI()
        {
            // Prints the boards to the console even when Debug.quiet is set, instead of opening a
            // leaderboard screen.
            Console.WriteLine("[leaderboard] boards:" + (boards.Count == 0 ? " none yet" : string.Empty));
            foreach (KeyValuePair<string, long> pair in boards) Console.WriteLine("[leaderboard] " + pair.Key + ": " + pair.Value);
        }
    }
}
