 /// <summary>
 /// Invincibility booster kind; base 10-second duration, no activation effects of its own.
 /// </summary>
 public class InvincibilityBooster : Booster
{
    public override BoosterKind Kind => BoosterKind.Invincibility;
}
