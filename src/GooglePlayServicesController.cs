/*
 * Activates the Google Play Games platform and signs the player in. Sign-in happens at startup
 * when a saved PlayerPrefs flag records an earlier success, or otherwise on the first game start
 * event. A successful sign-in sets that flag, toggles the two object lists and loads achievements
 * into AchievementManager and the leaderboard score into ScoreManager. Achievement and score
 * reports do nothing while not signed in. The leaderboard and achievement views instead start a
 * sign-in and open on success.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class GooglePlayServicesController : MonoBehaviour
{
    public List<GameObject> ActivateIfConnected, ActivateIfNotConnected;

    /// <summary>
    /// Set when sign-in fails and cleared on the next OnGUI call.
    /// </summary>
    private bool _showNoConnectionMessage;

    public static GooglePlayServicesController Instance { get; private set; }
    public bool IsConnected { get { return Social.localUser.authenticated; } }

    void Awake()
    {
        AttachToEvents();
        Instance = this;
        GooglePlayGames.PlayGamesPlatform.Activate();
        if (PlayerPrefs.GetInt(Constants.PlayerPrefIsGooglePlayAuthenticated) == 1)
        {
            Login();
        }
    }

    private void AttachToEvents()
    {
        EventManager.FirstGameStart.AttachHandler(FirstGameStart_Event);
    }

    private void DetachFromEvents()
    {
        EventManager.FirstGameStart.DetachHandler(FirstGameStart_Event);
    }

    private void OnDestroy()
    {
        DetachFromEvents();
    }

    private void FirstGameStart_Event(object sender, EventArgs e)
    {
        // Skipped when the flag is set, because Awake has already attempted sign-in in that case.
        if (PlayerPrefs.GetInt(Constants.PlayerPrefIsGooglePlayAuthenticated) != 1 && !IsConnected)
        {
            Login();
        }
    }

    internal void UnlockAchievement(string achievementId, Action onSuccess)
    {
        if (!IsConnected) return;
        // Reporting 100 percent progress unlocks the achievement. onSuccess may be null and runs
        // only when the report succeeds.
        Social.ReportProgress(achievementId, 100.0f, (bool success) => {
            if(success && onSuccess != null)
                onSuccess();
        });

    }

    public void IncrementAchievement(string achievementId, int stepCount, Action onSuccess)
    {
        if (!IsConnected) return;
        GooglePlayGames.PlayGamesPlatform.Instance.IncrementAchievement(achievementId, stepCount, (bool success) =>
        {
            if (success && onSuccess != null)
                onSuccess();
        });
    }

    void OnGUI()
    {
        if (_showNoConnectionMessage)
        {
            _showNoConnectionMessage = false;
        }
    }

    private void Login(Action onSuccessAction = null)
    {
        // Returns without running onSuccessAction when already signed in, which is why
        // ShowHighScores and ShowAchievements test IsConnected themselves.
        if (IsConnected) return;

        Social.localUser.Authenticate((bool success) =>
        {
            // Both lists are set on either outcome, so a failed sign-in shows the not-connected
            // objects and hides the connected ones.
            foreach (var go in ActivateIfConnected)
            {
                go.SetActive(success);
            }

            foreach (var go in ActivateIfNotConnected)
            {
                go.SetActive(!success);
            }

            if (success)
            {
                PlayerPrefs.SetInt(Constants.PlayerPrefIsGooglePlayAuthenticated, 1);
                PlayerPrefs.Save();
                RetrievePlayerData();
                if (onSuccessAction != null)
                    onSuccessAction();
            }
            else
            {
                _showNoConnectionMessage = true;
            }
        });
    }

    private void RetrievePlayerData()
    {
        Social.LoadAchievements(achievements =>
        {
            AchievementManager.Instance.Init(achievements);
        });

        ILeaderboard lb = GooglePlayGames.PlayGamesPlatform.Instance.CreateLeaderboard();

        // ID for highscore
        lb.id = "YOUR_LEADERBOARD_ID";

        lb.LoadScores(success =>
        {
            if (success)
            {
                // The local player's leaderboard value is cast to int before becoming the high
                // score.
                ScoreManager.Instance.SetHighScore((int)lb.localUserScore.value);
            }
        });
    }

    public void ShowHighScores()
    {
        if (!IsConnected)
        {
            Login(() => {
                GooglePlayGames.PlayGamesPlatform.Instance.ShowLeaderboardUI("YOUR_LEADERBOARD_ID");
            });
        }
        else
        {
            GooglePlayGames.PlayGamesPlatform.Instance.ShowLeaderboardUI("YOUR_LEADERBOARD_ID");
        }
    }

    public void ShowAchievements()
    {
        if (!IsConnected)
        {
            Login(() => {
                GooglePlayGames.PlayGamesPlatform.Instance.ShowAchievementsUI();
            });
        }
        else
        {
            GooglePlayGames.PlayGamesPlatform.Instance.ShowAchievementsUI();  
        }
    }

    public void PostScore(int score)
    {
        if (!IsConnected) 
            return;
        // Passes no callback, so the outcome of the report is not observed.
        Social.ReportScore(score, "YOUR_LEADERBOARD_ID", null);
    }
}
