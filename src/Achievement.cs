/*
 * Base for the achievements: AchievementManager calls the virtual On* hooks on instances still
 * locked, and a subclass whose condition is met calls Unlock or IncrementalUnlock, which report
 * through GooglePlayServicesController. Init restores the completed state from the platform
 * record.
 */
using UnityEngine.SocialPlatforms;
using Vector3 = UnityEngine.Vector3;

public abstract class Achievement
{
    public abstract string AchievementId { get; }

    public bool IsUnlocked { get; private set; }

    public virtual void OnItemPurchased() { }
    public virtual void OnScoreChanged(int score) { }
    public virtual void OnRocketDestroyed(Vector3 position) { }
    public virtual void OnBalloonDestroyed(BoosterKind boosterKind) { }

    protected virtual void OnUnlocked() { }

    protected void Unlock()
    {
        if (IsUnlocked)
        {
            return;
        }

        // IsUnlocked, OnUnlocked and the AchievementUnlocked event happen only inside the
        // completion callback, so until it runs the achievement still counts as locked.
        GooglePlayServicesController.Instance.UnlockAchievement(AchievementId, () =>
        {
            IsUnlocked = true;
            OnUnlocked();
            EventManager.AchievementUnlocked.Raise(this,
                new AchievementUnlockedEventArgs { Achievement = this });
        });
    }

    protected void IncrementalUnlock(int steps)
    {
        if (IsUnlocked)
        {
            return;
        }

        // This path never sets IsUnlocked; only Init marks an incremental achievement as done.
        GooglePlayServicesController.Instance.IncrementAchievement(AchievementId, steps, () => { });
    }

    public virtual void Init(IAchievement achievementInfo)
    {
        if (achievementInfo.completed)
        {
            IsUnlocked = true;
            OnUnlocked();
        }
    }

    // should restart counters
    public virtual void OnRestart() { }

    public virtual void OnGameOver() { }

    public virtual void OnBoosterActivated(Booster booster) { }
}
