/*
 * Each time the box is enabled, it shows how long until the next free gift or offers the gift once
 * the wait is over. The wait is a number of minutes taken from the gift time table at a stored
 * index. It is measured from the stored last-gift time using unbiased time.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class BonusGiftBox : MonoBehaviour
{
    private const string _nextGiftInText = "Next Gift in ";

    public Text GiftButtonBoxText;
    public GameObject GiftButton;

    private string _lastGift;

    private TimeSpan _waitTime;

    public void OnEnable()
    {
        _lastGift = PlayerPrefs.GetString(Constants.PlayerPrefGiftTime);
        var giftTableNumber = PlayerPrefs.GetInt(Constants.PlayerPrefGiftTableNumber, 0);
        _waitTime = new TimeSpan(0, Constants.GiftTimeTable[giftTableNumber], 0);

        // When the stored time is empty, the text and button are left as they are.
        if (_lastGift != string.Empty)
        {
            var dateTime = DateTime.Parse(_lastGift);
            var timeDifference = UnbiasedTime.Instance.Now().Subtract(dateTime);
            var timeLeft = _waitTime.Subtract(timeDifference);

            if (timeDifference < _waitTime)
            {
                // Range over ints excludes 100, so a roll of 71 to 99 hides the whole box: a 29 in
                // 100 chance.
                if (UnityEngine.Random.Range(0, 100) > 70)
                {
                    gameObject.SetActive(false);
                }

                GiftButton.SetActive(false);
                // Hours is the hour component, not the total: 90 minutes left shows 1h, and 45
                // minutes left shows 45m.
                if (timeLeft.Hours != 0)
                {
                    GiftButtonBoxText.text = string.Format("{0}{1}h", _nextGiftInText, timeLeft.Hours);
                }
                else
                {
                    GiftButtonBoxText.text = string.Format("{0}{1}m", _nextGiftInText, timeLeft.Minutes);
                }
            }
            else
            {
                GiftButton.SetActive(true);
                GiftButtonBoxText.text = "Free Gift";
            }
        }
    }
}
