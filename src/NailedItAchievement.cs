 /*
  * Unlocks when any score-changed event reports 10000 or more; until then each update is checked
  * again.
  */
 using UnityEngine.SocialPlatforms;

public class NailedItAchievement : Achievement
{
    private const int TargetScore = 10000;

    public override string AchievementId => "YOUR_ACHIEVEMENT_ID_NAILED_IT";

    public override void OnScoreChanged(int score)
    {
        if (score >= TargetScore)
        {
            Unlock();
        }
    }
}
