/*
 * Each time it is enabled, shows the bonus box, and shows the prize box only when the player holds
 * at least 100 coins.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameOverMenuCenterAreaController : MonoBehaviour
{
    public GameObject PrizeBoxUI;
    public GameObject BonusBoxUI;

    public void OnEnable()
    {
        BonusBoxUI.SetActive(true);

        if (ScoreManager.Instance.Coins >= 100)
        {
            PrizeBoxUI.SetActive(true);
        }
        else
        {
            PrizeBoxUI.SetActive(false);
        }
    }
}
