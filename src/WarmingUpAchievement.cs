 /*
  * Unlocks when any score-changed event reports 1000 or more; lower scores leave it locked.
  */
 using UnityEngine.SocialPlatforms;

public class WarmingUpAchievement : Achievement
{
    private const int TargetScore = 1000;

    public override string AchievementId => "YOUR_ACHIEVEMENT_ID_WARMING_UP";

    public override void OnScoreChanged(int score)
    {
        if (score >= TargetScore)
        {
            Unlock();
        }
    }
}
