 /*
  * Speeds game time up to 1.15 while active, first asking GameLevel to disable SlowTime, and sets
  * it back to 1.0 on deactivation.
  */
 using UnityEngine;

public class FastTimeBooster : Booster
{
    private const float Acceleration = 0.15f;

    public override BoosterKind Kind => BoosterKind.FastTime;

    protected override void OnActivate()
    {
        GameLevel.Instance.DisableBooster(BoosterKind.SlowTime);
        Time.timeScale = 1.0f + Acceleration;
    }

    protected override void OnDeactivate()
    {
        Time.timeScale = 1.0f;
    }
}
