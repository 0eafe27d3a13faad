/*
 * On enable, hides the listed objects and writes the high and current scores. It shows the
 * new-high-score banners, and plays the high score sound, only for a new high score. It then shows
 * a banner ad, which OnDisable hides again.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class GameOverMenuController : MonoBehaviour
{
    public GameObject[] NewHighScoreBanner;

    public Text HighScoreText;
    public Text ScoreText;

    public List<GameObject> DeactivateOnEnable;

    private void OnEnable()
    {
        foreach (var cur in DeactivateOnEnable)
        {
            cur.SetActive(false);
        }

        HighScoreText.text = String.Format("{0}", ScoreManager.Instance.HighScore);
        ScoreText.text = String.Format("{0}", ScoreManager.Instance.Score);

        foreach (var banner in NewHighScoreBanner)
        {
            banner.SetActive(ScoreManager.Instance.IsNewHighScore);
        }

        if (ScoreManager.Instance.IsNewHighScore)
        {
            SoundManager.Instance.PlayHighscore();
        }

        // Paired with HideBanner in OnDisable, so the banner ad is up only while this menu is
        // enabled.
        AdManager.Instance.ShowBanner();
    }

    public void OnDisable()
    {
        AdManager.Instance.HideBanner();
    }
}
