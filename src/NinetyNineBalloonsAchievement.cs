/*
 * Counts player-destroyed bonus balloons during a game and reports them as steps at game over.
 */
using UnityEngine;
using Vector3 = UnityEngine.Vector3;

public class NinetyNineBalloonsAchievement : Achievement
{
    private int _steps;

    public override string AchievementId => "YOUR_ACHIEVEMENT_ID_NINETY_NINE_BALLOONS";

    public override void OnBalloonDestroyed(BoosterKind boosterKind)
    {
        _steps++;
    }

    public override void OnGameOver()
    {
        IncrementalUnlock(_steps);
        // Cleared after reporting so the next game starts from zero.
        _steps = 0;
    }
}
