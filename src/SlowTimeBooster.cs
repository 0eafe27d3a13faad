 /*
  * Slows game time to 0.6 while active, first asking GameLevel to disable FastTime, and sets it
  * back to 1.0 on deactivation.
  */
 using UnityEngine;

public class SlowTimeBooster : Booster
{
    private const float SlowDown = 0.4f;

    public override BoosterKind Kind => BoosterKind.SlowTime;

    protected override void OnActivate()
    {
        GameLevel.Instance.DisableBooster(BoosterKind.FastTime);
        Time.timeScale = 1.0f - SlowDown;
    }

    protected override void OnDeactivate()
    {
        Time.timeScale = 1.0f;
    }
}
