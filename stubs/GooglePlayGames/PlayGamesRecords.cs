// Stand-in for the Google Play Games plugin's local user, achievement, score and leaderboard objects, written for
// this project so the game builds and runs without the plugin. They answer from what PlayGamesPlatform holds.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesLocalUser : ILocalUser
    {
        private readonly PlayGamesPlatform _platform;

        internal PlayGamesLocalUser(PlayGamesPlatform platform)
        {
            _platform = platform;
        }

        public bool authenticated { get; internal set; }

        /// <summary>Name of the signed-in player; empty while signed out.</summary>
        public string userName
        {
            get { return authenticated ? "Player" : string.Empty; }
        }

        /// <summary>Id of the signed-in player; empty while signed out.</summary>
        public string id
        {
            get { return authenticated ? "player" : string.Empty; }
        }

        /// <summary>Signs in and answers on a later frame.</summary>
        public void Authenticate(Action<bool> callback)
        {
            _platform.Authenticate(callback);
        }
    }

    public class PlayGamesAchievement : IAchievement
    {
        public string id { get; set; }

        public double percentCompleted { get; set; }

        public int currentSteps { get; set; }

        public bool completed
        {
            get { return percentCompleted >= 100.0; }
        }

        internal PlayGamesAchievement Copy()
        {
            return new PlayGamesAchievement { id = id, percentCompleted = percentCompleted, currentSteps = currentSteps };
        }
    }

    public class PlayGamesScore : IScore
    {
        public string leaderboardID { get; set; }

        public long value { get; set; }
    }

    public class PlayGamesLeaderboard : ILeaderboard
    {
        private readonly PlayGamesPlatform _platform;

        internal PlayGamesLeaderboard(PlayGamesPlatform platform)
        {
            _platform = platform;
        }

        public string id { get; set; }

        /// <summary>The local user's best score on this board, after a successful LoadScores; otherwise null.</summary>
        public IScore localUserScore { get; private set; }

        /// <summary>
        /// On a later frame: when signed in and a score is kept for id, fills localUserScore and answers true;
        /// otherwise answers false.
        /// </summary>
        public void LoadScores(Action<bool> callback)
        {
            string board = id;
            EngineHost.Later(() =>
            {
                long best = 0;
                bool found = _platform.localUser.authenticated && board != null && _platform.TryGetBestScore(board, out best);
                if (found)
                {
                    localUserScore = new PlayGamesScore { leaderboardID = board, value = best };
                }
                if (callback != null)
                {
                    callback(found);
                }
            });
        }
    }
}
