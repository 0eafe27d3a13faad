/// <summary>
/// Lists the booster kinds, which UIController matches against BoosterIcon entries to pick an icon.
/// </summary>
public enum BoosterKind
{
    SlowTime,
    FastTime,
    Swipe,
    BigTouch,
    ExplodeAll,
    Invincibility,
    DoublePoints,
    Cloaking,
    DoubleRocketCount,
    CrazyRockets,
    Laser
}
