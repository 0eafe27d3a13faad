/*
 * Blurs the screen while this object is enabled and unblurs it on disable.
 */
using UnityEngine;

public class BlurScreen : MonoBehaviour
{
    public void OnEnable()
    {
        UIController.Instance.AnimateScreenBlur();
    }

    public void OnDisable()
    {
        UIController.Instance.AnimateScreenUnBlur();
    }
}
