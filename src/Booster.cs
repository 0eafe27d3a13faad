 /*
  * Base for the timed power-ups and their catalogue. The constructor activates the booster at once
  * through OnActivate; each UpdateTime call advances PassedTime until it reaches Duration, when
  * Deactivate runs OnDeactivate and raises BoosterDeactivated. Static arrays sort every
  * BoosterKind into good, bad or instant, and two switches map each kind to its class and its
  * display text.
  */
 using System;
using System.Linq;
using UnityEngine;

public abstract class Booster
{
    public static readonly BoosterKind[] GoodBoosters;
    public static readonly BoosterKind[] InstantBoosters;
    public static readonly BoosterKind[] BadBoosters;

    /// <summary>
    /// Runs once before Booster is first used; if any BoosterKind is missing from all three arrays
    /// it throws, which surfaces as a TypeInitializationException, so every new kind must be listed
    /// in one of them.
    /// </summary>
    static Booster()
    {
        GoodBoosters = new[]
        {
            BoosterKind.BigTouch, BoosterKind.DoublePoints, BoosterKind.Invincibility, BoosterKind.SlowTime,
            BoosterKind.Swipe, BoosterKind.Laser
        };

        InstantBoosters = new[]
        {
            BoosterKind.ExplodeAll
        };

        BadBoosters = new[]
        {
            BoosterKind.CrazyRockets, BoosterKind.FastTime, BoosterKind.Cloaking, BoosterKind.DoubleRocketCount
        };

        foreach (var curBooster in Enum.GetValues(typeof(BoosterKind)).OfType<BoosterKind>())
        {
            if(!GoodBoosters.Contains(curBooster) && !BadBoosters.Contains(curBooster) && !InstantBoosters.Contains(curBooster))
                throw new NotImplementedException();
        }
    }

    /// <summary>
    /// OnActivate is virtual and runs while this base constructor executes, before the subclass
    /// constructor body.
    /// </summary>
    public Booster()
    {
        PassedTime = 0f;
        IsActive = true;

        OnActivate();
    }

    public abstract BoosterKind Kind { get; }
    /// <summary>
    /// Default length of 10; subclasses override it, for example with 5 or 1.
    /// </summary>
    public virtual float Duration { get { return 10f; } }

    public float PassedTime { get; private set; }
    public bool IsActive { get; private set; }
    public bool IsFinished { get; private set; }
    public bool IsInstant => IsInstantBooster(Kind);
    public bool IsGood => IsGoodBooster(Kind);
    public bool IsBad => IsBadBooster(Kind);

    public static bool IsGoodBooster(BoosterKind kind)
    {
        return GoodBoosters.Contains(kind);
    }

    public static bool IsBadBooster(BoosterKind kind)
    {
        return BadBoosters.Contains(kind);
    }

    public static bool IsInstantBooster(BoosterKind kind)
    {
        return InstantBoosters.Contains(kind);
    }
    
    public void UpdateTime()
    {
        if (IsActive)
        {
            // Time.deltaTime is scaled, so dividing by timeScale counts unscaled time: with
            // timeScale 0.6 and deltaTime 0.006 PassedTime grows by 0.01, so SlowTime and FastTime
            // do not stretch or shorten Duration.
            PassedTime += Time.deltaTime / Time.timeScale;
            
            if (PassedTime >= Duration)
            {
                Deactivate();
            }
        }
    }

    /// <summary>
    /// Restarts the timer only; it does not reactivate a booster that has already finished.
    /// </summary>
    public void Reset()
    {
        PassedTime = 0f;
    }

    /// <summary>
    /// It does not check IsActive, so every call runs OnDeactivate and raises BoosterDeactivated.
    /// </summary>
    public void Deactivate()
    {
        IsActive = false;
        IsFinished = true;
        OnDeactivate();
        EventManager.BoosterDeactivated.Raise(this, new BoosterDeactivatedEventArgs { Booster = this });
    }

    protected virtual void OnActivate() { }
    protected virtual void OnDeactivate() { }

    /// <summary>
    /// Maps each kind to its subclass type; a kind with no case throws, so this switch and
    /// GetBoosterText both need a case for every new kind.
    /// </summary>
    internal static Type GetBoosterType(BoosterKind boosterKind)
    {
        switch (boosterKind)
        {
            case BoosterKind.Laser: return typeof(LaserBooster);
            case BoosterKind.FastTime: return typeof(FastTimeBooster);
            case BoosterKind.SlowTime: return typeof(SlowTimeBooster);
            case BoosterKind.Swipe: return typeof(SwipeBooster);
            case BoosterKind.CrazyRockets: return typeof(CrazyRocketBooster);
            case BoosterKind.BigTouch: return typeof(BigTouchBooster);
            case BoosterKind.ExplodeAll: return typeof(ExplodeAllBooster);
            case BoosterKind.Invincibility: return typeof(InvincibilityBooster);
            case BoosterKind.DoublePoints: return typeof(DoublePointsBooster);
            case BoosterKind.Cloaking: return typeof(CloakingBooster);
            case BoosterKind.DoubleRocketCount: return typeof(DoubleRocketCountBooster);
            default: throw new NotImplementedException();
        }
    }

    public static string GetBoosterText(BoosterKind kind)
    {
        switch (kind)
        {
            case BoosterKind.Laser: return "Laser";
            case BoosterKind.FastTime: return "Faster";
            case BoosterKind.SlowTime: return "Slower";
            case BoosterKind.Swipe: return "Swipe";
            case BoosterKind.CrazyRockets: return "Crazy Rockets";
            case BoosterKind.BigTouch: return "Large Finger";
            case BoosterKind.ExplodeAll: return "Final Explosion";
            case BoosterKind.Invincibility: return "Invincibility";
            case BoosterKind.DoublePoints: return "Double Points";
            case BoosterKind.Cloaking: return "Cloaking";
            case BoosterKind.DoubleRocketCount: return "Rocket Barrage";
            default: throw new NotImplementedException();
        }
    }
}
