// Stand-in for the Google Play Games social platform (GooglePlayGames.PlayGamesPlatform), written for this project so
// the game builds and runs without the plugin. It keeps for the run what the game reports (achievement progress and
// steps, best score per leaderboard) and answers on a later frame from that state.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        private static PlayGamesPlatform _instance;

        private readonly PlayGamesLocalUser _localUser;
        private readonly Dictionary<string, PlayGamesAchievement> _achievements = new Dictionary<string, PlayGamesAchievement>();
        private readonly Dictionary<string, int> _totalSteps = new Dictionary<string, int>();
        private readonly Dictionary<string, long> _bestScores = new Dictionary<string, long>();

        private PlayGamesPlatform()
        {
            _localUser = new PlayGamesLocalUser(this);
        }

        /// <summary>The one platform, once Activate has run; otherwise null.</summary>
        public static PlayGamesPlatform Instance
        {
            get { return _instance; }
        }

        /// <summary>Creates the platform if needed and makes it Social.Active.</summary>
        public static PlayGamesPlatform Activate()
        {
            if (_instance == null)
            {
                _instance = new PlayGamesPlatform();
            }
            Social.Active = _instance;
            return _instance;
        }

        /// <summary>Forgets the platform and everything it kept; the next Activate starts signed out and empty.</summary>
        public static void ResetForTests()
        {
            if (_instance != null && Social.Active == _instance)
            {
                Social.Active = null;
            }
            _instance = null;
        }

        public ILocalUser localUser
        {
            get { return _localUser; }
        }

        /// <summary>
        /// Declares one of the game's achievements, as the game's service console does, so LoadAchievements lists it
        /// before anything is reported. An incremental one gives its step count, which turns increments into percent.
        /// </summary>
        public void DefineAchievement(string achievementId, int totalSteps = 0)
        {
            _totalSteps[achievementId] = totalSteps;
            ApplySteps(GetOrAdd(achievementId));
        }

        internal void Authenticate(Action<bool> callback)
        {
            EngineHost.Later(() =>
            {
                _localUser.authenticated = true;
                Answer(callback, true);
            });
        }

        /// <summary>Keeps the highest progress reported; 100 or more completes. Answers true when signed in.</summary>
        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            bool signedIn = _localUser.authenticated;
            if (signedIn)
            {
                PlayGamesAchievement record = GetOrAdd(achievementID);
                record.percentCompleted = Math.Max(record.percentCompleted, Math.Min(progress, 100.0));
            }
            Later(callback, signedIn);
        }

        /// <summary>Adds steps to the achievement. Answers true when signed in.</summary>
        public void IncrementAchievement(string achievementID, int steps, Action<bool> callback)
        {
            bool signedIn = _localUser.authenticated;
            if (signedIn)
            {
                PlayGamesAchievement record = GetOrAdd(achievementID);
                record.currentSteps += steps;
                ApplySteps(record);
            }
            Later(callback, signedIn);
        }

        /// <summary>Keeps the best score per board. Answers true when signed in.</summary>
        public void ReportScore(long score, string board, Action<bool> callback)
        {
            bool signedIn = _localUser.authenticated;
            if (signedIn)
            {
                long best;
                if (!_bestScores.TryGetValue(board, out best) || score > best)
                {
                    _bestScores[board] = score;
                }
            }
            Later(callback, signedIn);
        }

        /// <summary>On a later frame, copies of the achievement records: the defined ones and those reported (none while signed out).</summary>
        public void LoadAchievements(Action<IAchievement[]> callback)
        {
            EngineHost.Later(() =>
            {
                var result = new List<IAchievement>();
                if (_localUser.authenticated)
                {
                    foreach (PlayGamesAchievement record in _achievements.Values)
                    {
                        result.Add(record.Copy());
                    }
                }
                if (callback != null)
                {
                    callback(result.ToArray());
                }
            });
        }

        public ILeaderboard CreateLeaderboard()
        {
            return new PlayGamesLeaderboard(this);
        }

        /// <summary>The kept record of an achievement, or null (for tests).</summary>
        public IAchievement GetAchievement(string achievementID)
        {
            PlayGamesAchievement record;
            return _achievements.TryGetValue(achievementID, out record) ? record.Copy() : null;
        }

        public bool TryGetBestScore(string board, out long best)
        {
            return _bestScores.TryGetValue(board, out best);
        }

        /// <summary>Prints one line per achievement kept (a single "none" line when there are none).</summary>
        public void ShowAchievementsUI()
        {
            if (_achievements.Count == 0)
            {
                Console.WriteLine("Achievements: none");
            }
            foreach (PlayGamesAchievement record in _achievements.Values)
            {
                Console.WriteLine(string.Format("Achievement {0}: {1}% ({2} steps){3}", record.id, record.percentCompleted,
                    record.currentSteps, record.completed ? " completed" : string.Empty));
            }
        }

        /// <summary>Prints one line per leaderboard with a score kept (a single "none" line when there are none).</summary>
        public void ShowLeaderboardUI()
        {
            if (_bestScores.Count == 0)
            {
                Console.WriteLine("Leaderboards: none");
            }
            foreach (KeyValuePair<string, long> entry in _bestScores)
            {
                PrintBoard(entry.Key, entry.Value);
            }
        }

        /// <summary>Prints the best score kept for this board, or that it has none.</summary>
        public void ShowLeaderboardUI(string leaderboardId)
        {
            long best;
            if (_bestScores.TryGetValue(leaderboardId, out best))
            {
                PrintBoard(leaderboardId, best);
            }
            else
            {
                Console.WriteLine(string.Format("Leaderboard {0}: no score", leaderboardId));
            }
        }

        private static void PrintBoard(string board, long best)
        {
            Console.WriteLine(string.Format("Leaderboard {0}: best {1}", board, best));
        }

        private PlayGamesAchievement GetOrAdd(string achievementID)
        {
            PlayGamesAchievement record;
            if (!_achievements.TryGetValue(achievementID, out record))
            {
                record = new PlayGamesAchievement { id = achievementID };
                _achievements[achievementID] = record;
            }
            return record;
        }

        private void ApplySteps(PlayGamesAchievement record)
        {
            int total;
            if (_totalSteps.TryGetValue(record.id, out total) && total > 0)
            {
                double percent = Math.Min(100.0, record.currentSteps * 100.0 / total);
                record.percentCompleted = Math.Max(record.percentCompleted, percent);
            }
        }

        private static void Later(Action<bool> callback, bool result)
        {
            EngineHost.Later(() => Answer(callback, result));
        }

        private static void Answer(Action<bool> callback, bool result)
        {
            if (callback != null)
            {
                callback(result);
            }
        }
    }
}
