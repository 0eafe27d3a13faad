 /// <summary>
 /// Instant booster: calls GameLevel.ExplodeAllRockets when constructed and deactivates after one
 /// second.
 /// </summary>
 public class ExplodeAllBooster : Booster
{
    public override BoosterKind Kind => BoosterKind.ExplodeAll;

    protected override void OnActivate()
    {
        GameLevel.Instance.ExplodeAllRockets();
    }

    public override float Duration => 1;
}
