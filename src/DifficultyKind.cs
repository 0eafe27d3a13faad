/// <summary>
/// Ranks difficulty levels; UIHandler.Play sets the minimum to Normal, Hard or Impossible.
/// </summary>
public enum DifficultyKind
{
    Normal,
    Medium,
    Hard,
    Impossible
}
