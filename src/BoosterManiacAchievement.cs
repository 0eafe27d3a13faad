 /*
  * Unlocks once every BoosterKind has been activated at least once, keeping the activated kind
  * names in PlayerPrefs so progress survives between sessions until the unlock.
  */
 using System;
using System.Linq;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;

public class BoosterManiacAchievement : Achievement
{
    /// <summary>
    /// Names are appended with a leading bar, so after Laser then Swipe it holds "|Laser|Swipe";
    /// lookups are substring matches.
    /// </summary>
    private string _activatedBoosterIds = string.Empty;

    public override string AchievementId => "YOUR_ACHIEVEMENT_ID_BOOSTER_MANIAC";

    public override void Init(global::UnityEngine.SocialPlatforms.IAchievement achievementInfo)
    {
        base.Init(achievementInfo);

        // Progress is loaded only here, so it stays empty until AchievementManager.Init passes a
        // matching record.
        _activatedBoosterIds = PlayerPrefs.GetString(Constants.PlayerPrefBoosterManiacAchievementProgress, string.Empty);
    }

    public override void OnBoosterActivated(Booster booster)
    {
        if (_activatedBoosterIds.Contains(booster.Kind.ToString()))
        {
            return;
        }

        _activatedBoosterIds += "|" + booster.Kind.ToString();

        if (CheckAllBoostersActivated())
        {
            Unlock();
            // The saved progress is removed once all kinds have been seen.
            PlayerPrefs.DeleteKey(Constants.PlayerPrefBoosterManiacAchievementProgress);
            PlayerPrefs.Save();
        }
        else
        {
            PlayerPrefs.SetString(Constants.PlayerPrefBoosterManiacAchievementProgress, _activatedBoosterIds);
            PlayerPrefs.Save();
        }
    }

    private bool CheckAllBoostersActivated()
    {
        foreach (BoosterKind booster in Enum.GetValues(typeof(BoosterKind)))
        {
            if (!_activatedBoosterIds.Contains(booster.ToString()))
            {
                return false;
            }
        }

        return true;
    }
}
