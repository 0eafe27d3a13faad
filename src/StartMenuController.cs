/*
 * StartGame calls UIHandler.Play with an empty string, which selects Normal difficulty.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class StartMenuController : MonoBehaviour
{
    public void StartGame()
    {
        new UIHandler().Play(string.Empty);
    }
}
