/// <summary>
/// Holds Google Play Games IDs for achievements and the high score leaderboard as named constants.
/// Being const, each value is copied into calling code at compile time, so changing one means
/// rebuilding every assembly that uses it.
/// </summary>
public static class GPGSIds {
  public const string achievement_consistent_scorer = "<ACHIEVEMENT_CONSISTENT_SCORER_ID>";
  public const string achievement_developing_habits = "<ACHIEVEMENT_DEVELOPING_HABITS_ID>";
  public const string achievement_nailed_it = "<ACHIEVEMENT_NAILED_IT_ID>";
  public const string achievement_room_for_improvement = "<ACHIEVEMENT_ROOM_FOR_IMPROVEMENT_ID>";
  public const string leaderboard_high_score = "<LEADERBOARD_HIGH_SCORE_ID>";
  public const string achievement_top_scorer = "<ACHIEVEMENT_TOP_SCORER_ID>";
  public const string achievement_booster_maniac = "<ACHIEVEMENT_BOOSTER_MANIAC_ID>";
  public const string achievement_warming_up = "<ACHIEVEMENT_WARMING_UP_ID>";
  public const string achievement_loyal_customer = "<ACHIEVEMENT_LOYAL_CUSTOMER_ID>";
  public const string achievement_99_luftballons = "<ACHIEVEMENT_99_LUFTBALLONS_ID>";
  public const string achievement_getting_the_hang_of_it = "<ACHIEVEMENT_GETTING_THE_HANG_OF_IT_ID>";
}
