/// <summary>
/// Unlocks after ten game overs below 100 points, not necessarily in a row: scores 50, 500 and 80
/// count 2.
/// </summary>
public class RoomForImprovementAchievement : Achievement
{
    private int _count;

    public override string AchievementId => "YOUR_ACHIEVEMENT_ID_ROOM_FOR_IMPROVEMENT";

    public override void OnGameOver()
    {
        if (ScoreManager.Instance.Score < 100)
        {
            _count++;

            if (_count >= 10)
            {
                Unlock();
            }
        }
    }
}
