/*
 * Shows one timed booster as a radial timer image with an icon on top. Init stores the booster,
 * sets the icon, tints the timer light blue for good or light red for bad boosters, and starts a
 * flicker coroutine. Update drains the fill as time passes and destroys the object once the
 * booster finishes. Awake must have run before Init, because Init uses the cached images.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BoosterUI : MonoBehaviour
{
    private Image _timerImage;
    private Image _icon;

    private static readonly Color TransparentColor = new Color(1, 1, 1, 0);
    private static readonly Color OpaqueColor = new Color(1, 1, 1, 1);
    private static readonly Color GoodBoosterColor = new Color32(210, 238, 255, 255);
    private static readonly Color BadBoosterColor = new Color32(255, 205, 210, 255);

    private const float _flickerInterval = 0.15f;

    public Booster Booster { get; private set; }

    void Awake()
    {
        _timerImage = GetComponent<Image>();
        // The icon is the first child's Image, separate from the timer Image on this object.
        _icon = transform.GetChild(0).GetComponent<Image>();
    }

    public void Init(Booster booster, Sprite iconSprite)
    {
        Booster = booster;
        _icon.sprite = iconSprite;
        _timerImage.color = Booster.IsGood ? GoodBoosterColor : BadBoosterColor;
        StartCoroutine(FlickerUI());
    }

    private IEnumerator FlickerUI()
    {
        bool isTransparent = false;

        while (!Booster.IsFinished)
        {
            // While at least 20% remains, the icon stays opaque and the loop sleeps until the fill
            // drops below 0.2, then toggles every 0.15 seconds.
            if (_timerImage.fillAmount >= 0.2f)
            {
                _icon.color = OpaqueColor;
                isTransparent = false;
                yield return new WaitUntil(() => _timerImage.fillAmount < 0.2f);
            }

            isTransparent = !isTransparent;

            if (isTransparent)
            {
                _icon.color = OpaqueColor;
            }
            else
            {
                _icon.color = TransparentColor;
            }


            yield return new WaitForSeconds(_flickerInterval);
        }
    }

    void Update()
    {
        // For example, PassedTime 3 of Duration 10 gives a fill of 0.7.
        _timerImage.fillAmount = 1 - (Booster.PassedTime / Booster.Duration);

        if (Booster.IsFinished)
        {
            Destroy(gameObject);
        }
    }
}
