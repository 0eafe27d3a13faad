 /// <summary>
 /// Enables the level's lasers on construction and disables them when the booster deactivates.
 /// </summary>
 public class LaserBooster:Booster
{
    protected override void OnActivate()
    {
        GameLevel.Instance.EnableLasers();
    }

    protected override void OnDeactivate()
    {
        GameLevel.Instance.DisableLasers();
    }

    public override BoosterKind Kind => BoosterKind.Laser;
}
