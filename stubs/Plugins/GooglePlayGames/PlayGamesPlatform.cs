// Stand-in for the Google Play Games plugin's PlayGamesPlatform: the social platform that signs in through the
// client PlayGamesClientFactory gives it, and keeps the leaderboards (best score per user, with the user's name)
// in a JSON file in the device's data folder. Answers come on the next frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Boards = System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, GooglePlayGames.ScoreEntry>>;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        static PlayGamesPlatform instance;
        readonly PlayGamesClientConfiguration config;
        readonly PlayGamesLocalUser user;
        IPlayGamesClient client;

        PlayGamesPlatform(PlayGamesClientConfiguration config) { this.config = config; user = new PlayGamesLocalUser(this); }

        public static bool DebugLogEnabled { get; set; }
        public static PlayGamesPlatform Instance => instance ?? (instance = new PlayGamesPlatform(new PlayGamesClientConfiguration.Builder().Build()));
        public static void InitializeInstance(PlayGamesClientConfiguration config) => instance = new PlayGamesPlatform(config);

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        internal IPlayGamesClient Client => client ?? (client = PlayGamesClientFactory.GetPlatformPlayGamesClient(config));
        public ILocalUser localUser => user;
        public void SignOut() => Client.SignOut();
        public ILeaderboard CreateLeaderboard() => new Leaderboard(this);

        /// <summary>
        /// Scores live in this local JSON file in the device's data folder, not on the Play Games
        /// servers, so a board holds only users who reported a score on this device.
        /// </summary>
        static string FilePath => Path.Combine(Application.persistentDataPath, "play_games_leaderboards.json");
        static Boards Load() => File.Exists(FilePath) ? JsonSerializer.Deserialize<Boards>(File.ReadAllText(FilePath)) : new Boards();

        public void ReportScore(long score, string board, Action<bool> callback) => EngineHost.Post(() =>
        {
            bool ok = user.authenticated && !string.IsNullOrEmpty(board);
            if (ok)
            {
                Boards all = Load();
                if (!all.TryGetValue(board, out var entries)) all[board] = entries = new Dictionary<string, ScoreEntry>();
                if (entries.TryGetValue(user.id, out var e) && e.score >= score) e.name = user.userName;
                else entries[user.id] = new ScoreEntry { name = user.userName, score = score };
                Directory.CreateDirectory(Application.persistentDataPath);
                File.WriteAllText(FilePath, JsonSerializer.Serialize(all));
            }
            callback?.Invoke(ok);
        });

        internal void LoadScores(Leaderboard lb, Action<bool> callback) => EngineHost.Post(() =>
        {
            bool ok = user.authenticated;
            if (ok)
            {
                string me = user.id;
                var entries = lb.id != null && Load().TryGetValue(lb.id, out var d) ? d : new Dictionary<string, ScoreEntry>();
                // Only userScope filters the scores here; timeScope is never read, so every time
                // scope gives the same all-time best scores, where the real plugin asks the
                // servers for the chosen span.
                lb.scores = entries.Where(p => lb.userScope == UserScope.Global || p.Key == me)
                    .OrderByDescending(p => p.Value.score).ThenBy(p => p.Key, StringComparer.Ordinal)
                    .Select((p, i) => (IScore)new Score { userID = p.Key, value = p.Value.score, rank = i + 1 }).ToArray();
                lb.localUserScore = lb.scores.FirstOrDefault(s => s.userID == me);
            }
            callback?.Invoke(ok);
        });

        public void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback) => EngineHost.Post(() =>
        {
            var names = new Dictionary<string, string>();
            foreach (var p in Load().Values.SelectMany(b => b)) names[p.Key] = p.Value.name;
            if (user.authenticated) names[user.id] = user.userName;
            callback?.Invoke(userIDs.Where(names.ContainsKey).Select(i => (IUserProfile)new Profile(i, names[i])).ToArray());
        });

        /// <summary>
        /// Prints a one-line summary of each board through the host instead of opening the Play
        /// Games leaderboard screen.
        /// </summary>
        public void ShowLeaderboardUI()
        {
            string me = user.id;
            EngineHost.Print("log", "Play Games leaderboards: " + string.Join(", ", Load().Select(b =>
                b.Key + " (" + b.Value.Count + " players, yours: " + (b.Value.TryGetValue(me, out var e) ? e.score.ToString() : "none") + ")")));
        }
    }

    internal class ScoreEntry
    {
        public string name { get; set; }
        public long score { get; set; }
    }

    internal class Score : IScore
    {
        public string userID { get; set; }
        public long value { get; set; }
        public int rank { get; set; }
    }

    internal class Leaderboard : ILeaderboard
    {
        readonly PlayGamesPlatform platform;
        internal Leaderboard(PlayGamesPlatform platform) { this.platform = platform; }
        public string id { get; set; }
        public UserScope userScope { get; set; }
        public TimeScope timeScope { get; set; }
        public IScore localUserScore { get; internal set; }
        public IScore[] scores { get; internal set; } = new IScore[0];
        public void LoadScores(Action<bool> callback) => platform.LoadScores(this, callback);
    }

    internal class Profile : IUserProfile
    {
        internal Profile(string id, string userName) { this.id = id; this.userName = userName; }
        public string userName { get; }
        public string id { get; }
        public bool isFriend => false;
        public UserState state => UserState.Offline;
        public Texture2D image => null;
    }

    internal class PlayGamesLocalUser : ILocalUser
    {
        readonly PlayGamesPlatform platform;
        internal PlayGamesLocalUser(PlayGamesPlatform platform) { this.platform = platform; }
        public void Authenticate(Action<bool> callback) => platform.Client.Authenticate(callback);
        public void Authenticate(Action<bool, string> callback) => platform.Client.Authenticate(ok => callback?.Invoke(ok, ok ? "" : "Authentication failed"));
        /// <summary>
        /// Friends are never loaded: the callback only learns whether the user is signed in, and
        /// friends stays empty.
        /// </summary>
        public void LoadFriends(Action<bool> callback) => callback?.Invoke(authenticated);
        public IUserProfile[] friends => new IUserProfile[0];
        public bool authenticated => platform.Client.IsAuthenticated();
        public bool underage => false;
        public string userName => platform.Client.GetUserDisplayName();
        public string id => platform.Client.GetUserId();
        public bool isFriend => false;
        public UserState state => authenticated ? UserState.Online : UserState.Offline;
        public Texture2D image => null;
    }
}
