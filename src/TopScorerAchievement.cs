/*
 * Unlocks after 50 player-destroyed rockets in a row at or above ExplosionAreaHeight1.
 */
using UnityEngine;
using Vector3 = UnityEngine.Vector3;

public class TopScorerAchievement : Achievement
{
    private const int TopScorerRocketCount = 50;
    private int _highRocketCount;

    public override string AchievementId => "YOUR_ACHIEVEMENT_ID_TOP_SCORER";

    public override void OnRocketDestroyed(Vector3 position)
    {
        if (position.y >= GameManager.Instance.ExplosionAreaHeight1)
        {
            _highRocketCount++;
            
            if (_highRocketCount >= TopScorerRocketCount)
            {
                Unlock();
            }
        }
        else
        {
            // Any lower rocket breaks the streak, and OnRestart also clears it, so all 50 must
            // fall within one game.
            _highRocketCount = 0;
        }
    }

    public override void OnRestart()
    {
        _highRocketCount = 0;
    }
}
