/*
 * Shows the 3D bonus scene with this screen and lights the gift or prize icon according to the
 * current game state. Disabling hides the scene and both icons.
 */
using UnityEngine;

public class BonusScreen : MonoBehaviour
{
    public GameObject BonusScreen3D;

    public GameObject GiftIcon;
    public GameObject PrizeIcon;
    
    private void OnEnable()
    {
        if (this.BonusScreen3D != null)
        {
            this.BonusScreen3D.SetActive(true);
        }

        if (GameManager.Instance.CurrentState == GameState.Bonus)
        {
            GiftIcon.SetActive(true);
        }
        else if (GameManager.Instance.CurrentState == GameState.Prize)
        {
            PrizeIcon.SetActive(true);
        }
    }

    void OnDisable()
    {
        if (this.BonusScreen3D != null)
        {
            this.BonusScreen3D.SetActive(false);
        }

        // Both icons are cleared, so the next enable shows only the one matching its state.
        GiftIcon.SetActive(false);
        PrizeIcon.SetActive(false);
    }
}
