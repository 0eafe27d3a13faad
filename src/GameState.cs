/// <summary>
/// Lists the game states; UIController shows one panel per state, with Bonus and Prize sharing
/// BonusUI.
/// </summary>
public enum GameState
{
    None,
    Initializing,
    Playing,
    Paused,
    GameOver,
    Store,
    Bonus,
    Prize
}
