 /*
  * Unlocks after ten player-destroyed bonus balloons in a row whose boosters share one category:
  * good, bad or instant.
  */
 using System;
using System.Linq;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;

public class DevelopingHabitsAchievement : Achievement
{
    private const string GoodBoosterType = "Good";
    private const string BadBoosterType = "Bad";
    private const string InstantBoosterType = "Instant";

    private int _count;
    private string _lastBoosterType = string.Empty;

    public override string AchievementId => "YOUR_ACHIEVEMENT_ID_DEVELOPING_HABITS";

    public override void OnBalloonDestroyed(BoosterKind boosterKind)
    {
        // A kind found in none of the three arrays yields an empty string.
        var boosterType = GetBoosterType(boosterKind);

        // A different category starts a new streak at 1: Good, Good, Bad leaves the count at 1
        // after Bad.
        if (string.IsNullOrEmpty(_lastBoosterType) || _lastBoosterType != boosterType)
        {
            _lastBoosterType = boosterType;
            // The streak lives in memory only and OnRestart is not overridden, so it carries
            // across games within one session.
            _count = 1;
        }
        else if (_lastBoosterType == boosterType)
        {
            _count++;

            if (_count >= 10)
            {
                Unlock();
            }
        }
    }

    private string GetBoosterType(BoosterKind kind)
    {
        if (Booster.GoodBoosters.Contains(kind))
        {
            return GoodBoosterType;
        }

        if (Booster.BadBoosters.Contains(kind))
        {
            return BadBoosterType;
        }

        if (Booster.InstantBoosters.Contains(kind))
        {
            return InstantBoosterType;
        }

        return string.Empty;
    }
}
