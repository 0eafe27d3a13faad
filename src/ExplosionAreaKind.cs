/// <summary>
/// Distinguishes no explosion area from the low and high areas.
/// </summary>
public enum ExplosionAreaKind
{
    None,
    Low,
    High
}
