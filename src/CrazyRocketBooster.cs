/// <summary>
/// Narrows the crazy-rocket range on the current difficulty while active and widens it back on
/// deactivation.
/// </summary>
public class CrazyRocketBooster : Booster
{
    private Difficulty _changedDifficulty;

    protected override void OnActivate()
    {
        _changedDifficulty = Difficulty.Current;

        // For example Min 8 and Max 12 become 6 and 9; OnDeactivate adds the same amounts back.
        _changedDifficulty.CrazyRocketRangeMin -= 2;
        _changedDifficulty.CrazyRocketRangeMax -= 3;
    }

    protected override void OnDeactivate()
    {
        _changedDifficulty.CrazyRocketRangeMin += 2;
        _changedDifficulty.CrazyRocketRangeMax += 3;
    }

    public override BoosterKind Kind => BoosterKind.CrazyRockets;
}
