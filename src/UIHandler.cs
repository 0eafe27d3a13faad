/*
 * Turns UI button actions into game calls. If GameManager reports the background uninitialized,
 * Play starts the sky animations and sets up the explosion area backgrounds. It then picks a
 * minimum difficulty from its parameter, switches to Playing and requests ads. The other methods
 * change game state, open Google Play Games screens, toggle music, or buy and activate the
 * selected fireworks type.
 */
using DG.Tweening;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UIHandler : MonoBehaviour
{
    public void Play(string parameter)
    {
        // Only the exact strings Hard and Impossible pick those levels; null, empty or any other
        // text gives Normal.
        if (parameter == "Hard")
        {
            GameManager.Instance.MinDifficultyKind = DifficultyKind.Hard;
        }
        else if (parameter == "Impossible")
        {
            GameManager.Instance.MinDifficultyKind = DifficultyKind.Impossible;
        }
        else
        {
            GameManager.Instance.MinDifficultyKind = DifficultyKind.Normal;
        }

        if (!GameManager.Instance.IsBackgroundInitialized)
        {
            // Objects tagged Sky that have no Animator are skipped.
            GameObject[] skyObjects = GameObject.FindGameObjectsWithTag("Sky");
            foreach (GameObject go in skyObjects)
            {
                Animator sky = go.GetComponent<Animator>();
                if (sky != null)
                {
                    sky.SetTrigger("SkyTrigger");
                }
            }

            GameManager.Instance.InitExplosionAreaBackgrounds();
        }

        GameManager.Instance.SetGameState(GameState.Playing, false);

        AdManager.Instance.RequestAds();
    }

    public void PauseGame()
    {
        GameManager.Instance.SetGameState(GameState.Paused, false);
    }

    public void ShowBonus()
    {
        GameManager.Instance.SetGameState(GameState.Bonus, false);
    }

    /// <summary>
    /// Prize is the only state set here with true as the second argument.
    /// </summary>
    public void ShowPrize()
    {
        GameManager.Instance.SetGameState(GameState.Prize, true);
    }

    public void ShowHighscores()
    {
        GooglePlayServicesController.Instance.ShowHighScores();
    }

    public void ShowAchievements()
    {
        GooglePlayServicesController.Instance.ShowAchievements();
    }

    public void ShowStore()
    {
        GameManager.Instance.SetGameState(GameState.Store, false);
    }

    public void SetLastGameState()
    {
        GameManager.Instance.SetLastGameState();
    }

    public void ToggleMusicMode()
    {
        SoundManager.Instance.ToggleMusicMode();
    }

    public void BuySelectedFireworksType()
    {
        IAPController.Instance.BuyProduct(FireworksStoreController.Instance.SelectedItem);
    }

    public void ActivateSelectedFireworksType()
    {
        FireworksStoreController.Instance.ActivateSelectedItem();
        // Play(null) starts a Normal difficulty game right after the item is activated.
        Play(null);
    }
}
