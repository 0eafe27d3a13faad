/*
 * Unlocks after three game overs in a row within one session, each ending with a score of at least
 * 1000.
 */
using UnityEngine;
using Vector3 = UnityEngine.Vector3;

public class ConsistentScorerAchievement : Achievement
{
    private const int TargetScore = 1000;
    private int _count;

    public override string AchievementId => "YOUR_ACHIEVEMENT_ID_CONSISTENT_SCORER";

    public override void OnGameOver()
    {
        if (ScoreManager.Instance.Score >= TargetScore)
        {
            _count++;
        }
        else
        {
            // A lower score restarts the streak.
            _count = 0;
        }

        if (_count >= 3)
        {
            Unlock();
        }
    }
}
