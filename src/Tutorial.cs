/*
 * Base for one-shot tutorials whose done flag is kept in PlayerPrefs under TutorialID. Init calls
 * OnInit only while the flag is 0, and BeginTutorial marks the tutorial active. EndTutorial writes
 * 1, calls OnTutorialEnded and raises TutorialFinished.
 */
using System.Collections;
using UnityEngine;

public abstract class Tutorial
{
    public bool IsActive { get; private set; }
    public bool IsFinished { get; private set; }
    public bool IsWaitingToStart { get; private set; }

    protected abstract string TutorialID { get; }
    protected abstract void OnInit();

    public void Init()
    {
        IsWaitingToStart = PlayerPrefs.GetInt(TutorialID) == 0;

        if (IsWaitingToStart)
        {
            OnInit();
        }
    }

    protected virtual void OnTutorialEnded()
    {
    }

    protected virtual void OnStarted()
    {
    }

    protected void BeginTutorial()
    {
        IsActive = true;
        IsFinished = false;
        IsWaitingToStart = false;

        OnStarted();
    }

    /// <summary>
    /// Coroutines run on the shared TutorialManager, so StopAllCoroutines below stops every
    /// tutorial's routines, not just this one's.
    /// </summary>
    protected void StartCoroutine(IEnumerator routine)
    {
        TutorialManager.Instance.StartCoroutine(routine);
    }

    protected void StopAllCoroutines()
    {
        TutorialManager.Instance.StopAllCoroutines();
    }

    protected void EndTutorial()
    {
        IsFinished = true;
        IsActive = false;

        // Writing 1 makes later Init calls skip OnInit, so the tutorial does not run again.
        PlayerPrefs.SetInt(TutorialID, 1);
        PlayerPrefs.Save();

        OnTutorialEnded();

        EventManager.TutorialFinished.Raise(this, new TutorialFinishedEventArgs { TutorialType = GetType() });
    }
}
