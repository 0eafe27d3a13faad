 /// <summary>
 /// Bad-category booster that lasts 5 seconds instead of the base 10.
 /// </summary>
 public class DoubleRocketCountBooster : Booster
{
    public override BoosterKind Kind => BoosterKind.DoubleRocketCount;
    public override float Duration => 5f;
}
