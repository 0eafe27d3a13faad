/*
 * RaiseGiftBallOpened raises GiftBallOpened with this controller as sender and empty event
 * arguments.
 */
using UnityEngine;

public class GiftBallController : MonoBehaviour
{
    public void RaiseGiftBallOpened()
    {
        EventManager.GiftBallOpened.Raise(this, new System.EventArgs());
    }
}
