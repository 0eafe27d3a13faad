 /// <summary>
 /// Swipe booster kind; base 10-second duration, no activation effects of its own.
 /// </summary>
 public class SwipeBooster : Booster
{
    public override BoosterKind Kind => BoosterKind.Swipe;
}
