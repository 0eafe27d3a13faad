 /// <summary>
 /// Cloaking booster kind; base 10-second duration, no activation effects of its own.
 /// </summary>
 public class CloakingBooster : Booster
{
    public override BoosterKind Kind => BoosterKind.Cloaking;
}
