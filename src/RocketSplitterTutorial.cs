/*
 * Waits for a splitter rocket destroyed during play. Then, as its split parts begin to fade, it
 * slows time and moves a tap hand across the remaining parts in turn. The first SplitterDestroyed
 * event after a qualifying rocket restores time and ends the tutorial.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class RocketSplitterTutorial : Tutorial
{
    protected override string TutorialID
    {
        get { return Constants.PlayerPrefTutorialRocketSplitter; }
    }

    protected override void OnTutorialEnded()
    {
        EventManager.RocketDestroyed.DetachHandler(RocketDestroyed_Event);
    }

    protected override void OnInit()
    {
        EventManager.RocketDestroyed.AttachHandler(RocketDestroyed_Event, HandlerPriority.Early);
    }

    private void RocketDestroyed_Event(object sender, RocketDestroyedEventArgs e)
    {
        if (GameManager.Instance.CurrentState != GameState.Playing)
        {
            return;
        }
               
        if (!e.Rocket.IsSplitter || e.Rocket.ActiveSplitExplosion == null)
        {
            return;
        }

        // Attach to all the splits
        EventManager.SplitterDestroyed.AttachHandler(SplitterDestroyed_Event, HandlerPriority.Normal);

        foreach (var split in e.Rocket.ActiveSplitExplosion.SplitParts)
        {
            split.BeforeFadeOutActionOffset = 0.4f;
            // Every part gets the same action, so whichever part reaches its fade-out first starts
            // the tutorial for all of them.
            split.BeforeFadeOutAction = () =>
            {
                Start(e.Rocket.ActiveSplitExplosion.SplitParts);
            };
        }
    }

    /// <summary>
    /// Tutorial is not a MonoBehaviour, so Unity never calls this Start; it runs only from a part's
    /// fade-out action. Clearing every action first keeps it from running twice.
    /// </summary>
    void Start(IEnumerable<SplitExplosionPartController> attachedSplitExplosions)
    {
        foreach (var attachedSplit in attachedSplitExplosions)
        {
            attachedSplit.BeforeFadeOutAction = null;
        }

        BeginTutorial();

        GameManager.Instance.StopTime(0.2f, 0);

        StartCoroutine(TappingIndicatorRoutine(attachedSplitExplosions));
    }

    IEnumerator TappingIndicatorRoutine(IEnumerable<SplitExplosionPartController> splitExplosions)
    {
        var tapHand = UnityEngine.Object.Instantiate(TutorialManager.Instance.TapHand);
        tapHand.SetActive(false);

        foreach (var curSplit in splitExplosions)
        {
            // Parts already tapped or destroyed are skipped.
            if (curSplit == null || !curSplit.gameObject.activeSelf)
            {
                continue;
            }

            tapHand.transform.position = curSplit.transform.position;
            tapHand.SetActive(true);

            // Waits each frame until this split is gone, tapped or faded out, then moves the hand
            // to the next one.
            while (curSplit != null && curSplit.gameObject.activeSelf)
            {
                yield return null;
            }
        }
        
        // Removed once the last part is gone.
        UnityEngine.Object.Destroy(tapHand);
    }

    private void SplitterDestroyed_Event(object sender, SplitterDestroyedEventArgs e)
    {
        EventManager.SplitterDestroyed.DetachHandler(SplitterDestroyed_Event);

        GameManager.Instance.ResumeTime(0.3f, 1);

        EndTutorial();
    }
}
