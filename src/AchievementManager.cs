/*
 * Owns the achievement instances and routes game events to them. Awake sets the static Instance,
 * subscribes to six EventManager events and builds the list; each handler filters its event and
 * then calls the matching hook on every achievement not yet unlocked. Init takes the platform's
 * achievement records and hands each one to the instance with the same id. OnDestroy unsubscribes
 * the same handlers.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Vector3 = UnityEngine.Vector3;

public class AchievementManager : MonoBehaviour
{
    private List<Achievement> _achievements;

    public static AchievementManager Instance { get; private set; }
    /// <summary>
    /// Lazy query, evaluated again on every foreach, so an achievement that has unlocked stops
    /// receiving hooks from the next event on.
    /// </summary>
    private IEnumerable<Achievement> LockedAchievements => _achievements.Where(cur => !cur.IsUnlocked);

    private void Awake()
    {
        Instance = this;

        AttachToEvents();

        // A new achievement needs an instance here; its AchievementId is what Init matches against
        // platform records.
        _achievements = new List<Achievement>
        {
            new GettingTheHangOfItAchievement(),
            new NailedItAchievement(),
            new WarmingUpAchievement(),
            new TopScorerAchievement(),
            new BoosterManiacAchievement(),
            new ConsistentScorerAchievement(),
            new NinetyNineBalloonsAchievement(),
            new LoyalCustomerAchievement(),
            new DevelopingHabitsAchievement(),
            new RoomForImprovementAchievement(),
        };
    }

    private void AttachToEvents()
    {
        EventManager.GameStateChanged.AttachHandler(GameStateChanged_Event, HandlerPriority.Normal);
        EventManager.RocketDestroyed.AttachHandler(RocketDestroyed_Event, HandlerPriority.Normal);
        EventManager.ScoreChanged.AttachHandler(ScoreChanged_Event, HandlerPriority.Normal);
        EventManager.BoosterAdded.AttachHandler(BoosterAdded_Event, HandlerPriority.Normal);
        EventManager.BonusBalloonDestroyed.AttachHandler(BonusBalloonDestroyed_Event, HandlerPriority.Normal);
        EventManager.ItemPurchased.AttachHandler(ItemPurchased_Event, HandlerPriority.Normal);
    }

    private void DetachFromEvents()
    {
        EventManager.GameStateChanged.DetachHandler(GameStateChanged_Event);
        EventManager.RocketDestroyed.DetachHandler(RocketDestroyed_Event);
        EventManager.ScoreChanged.DetachHandler(ScoreChanged_Event);
        EventManager.BoosterAdded.DetachHandler(BoosterAdded_Event);
        EventManager.BonusBalloonDestroyed.DetachHandler(BonusBalloonDestroyed_Event);
        EventManager.ItemPurchased.DetachHandler(ItemPurchased_Event);
    }

    private void OnDestroy()
    {
        DetachFromEvents();
    }

    private void ItemPurchased_Event(object sender, StoreItemEventArgs e)
    {
        foreach (var curItem in LockedAchievements)
        {
            curItem.OnItemPurchased();
        }
    }

    private void BonusBalloonDestroyed_Event(object sender, BonusBalloonDestroyedEventArgs e)
    {
        // Balloons destroyed other than by the player are ignored.
        if (!e.ByPlayer)
        {
            return;
        }

        foreach (var curItem in LockedAchievements)
        {
            curItem.OnBalloonDestroyed(e.BoosterKind);
        }
    }

    private void BoosterAdded_Event(object sender, BoosterAddedEventArgs e)
    {
        foreach (var curItem in LockedAchievements)
        {
            curItem.OnBoosterActivated(e.Booster);
        }
    }

    private void ScoreChanged_Event(object sender, ScoreChangedEventArgs e)
    {
        foreach (var curItem in LockedAchievements)
        {
            curItem.OnScoreChanged(e.NewScore);
        }
    }

    private void GameStateChanged_Event(object sender, ValueChangedEventArgs<GameState> e)
    {
        // Entering Playing from any old state calls OnRestart; OnGameOver runs only for a
        // Playing-to-GameOver change, so GameOver reached from any other state is ignored.
        if (e.New == GameState.Playing)
        {
            foreach (var curItem in LockedAchievements)
            {
                curItem.OnRestart();
            }
        }
        else if (e.New == GameState.GameOver && e.Old == GameState.Playing)
        {
            foreach (var curItem in LockedAchievements)
            {
                curItem.OnGameOver();
            }
        }
    }

    private void RocketDestroyed_Event(object sender, RocketDestroyedEventArgs e)
    {
        // Rockets flagged IgnoreScore or not destroyed by the player do not reach the
        // achievements.
        if (e.IgnoreScore || !e.DestroyedByPlayer)
        {
            return;
        }

        foreach (var curItem in LockedAchievements)
        {
            curItem.OnRocketDestroyed(e.Position);
        }
    }

    /// <summary>
    /// Records whose id matches no instance are skipped by the null-conditional call, and if two
    /// instances shared an id only the first would get the record. An instance that gets no record
    /// is never initialised, so BoosterManiacAchievement, for example, would not load its saved
    /// progress.
    /// </summary>
    internal void Init(IAchievement[] items)
    {
        foreach (var curItem in items)
        {
            var achievement = _achievements.FirstOrDefault(cur => cur.AchievementId == curItem.id);

            achievement?.Init(curItem);
        }
    }
}
