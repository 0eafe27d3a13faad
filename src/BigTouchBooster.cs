 /// <summary>
 /// Doubles the hit radius of a touch while active.
 /// </summary>
 public class BigTouchBooster : Booster
{
    public const float HitPrecisionFactor = 2f;

    public override BoosterKind Kind => BoosterKind.BigTouch;
}
