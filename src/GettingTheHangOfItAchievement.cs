/*
 * Unlocks the first time a score-changed event reports 5000 or more; lower scores do nothing and
 * nothing is reset.
 */
using UnityEngine.SocialPlatforms;
using Vector3 = UnityEngine.Vector3;

//5000 gecersen
public class GettingTheHangOfItAchievement : Achievement
{
    private const int TargetScore = 5000;

    public override string AchievementId => "YOUR_ACHIEVEMENT_ID_GETTING_THE_HANG_OF_IT";

    public override void OnScoreChanged(int score)
    {
        if (score >= TargetScore)
        {
            Unlock();
        }
    }
}
