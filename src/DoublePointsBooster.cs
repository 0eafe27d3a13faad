 /// <summary>
 /// DoublePoints booster kind; base 10-second duration, no activation effects of its own.
 /// </summary>
 public class DoublePointsBooster : Booster
{
    public override BoosterKind Kind => BoosterKind.DoublePoints;
}
