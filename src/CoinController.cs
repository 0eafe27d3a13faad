/*
 * A spinning coin the player collects by touch. On Awake it subscribes to touches and starts a
 * timer that fades it out after Duration seconds. A hit within HitPrecision stops that timer and
 * flies the coin to the bottom-left corner. It also raises CoinCollected and plays the coin sound.
 * The BigTouch booster widens the hit radius.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class CoinController : MonoBehaviour {
    public AudioClip CoinSound;

    public float HitPrecision = 2f;
    public float Duration = 5f;
    public float FlyOutDuration = 0.8f;
    public float XSpeed = 5f;
    public float YSpeed = 5f;
    public float ZSpeed = 5f;

    private void Awake() {
        AttachToEvents();

        // The 90-degree tilt is applied before the per-frame spin begins.
        transform.Rotate(Vector3.right, 90);
        StartCoroutine(FadeOutTimer());
    }

    private void AttachToEvents() {
        EventManager.Touch.AttachHandler(Touch_Event, HandlerPriority.Normal);
    }

    private void DetachFromEvents() {
        EventManager.Touch.DetachHandler(Touch_Event);
    }

    private void OnDestroy() {
        DetachFromEvents();
    }

    private IEnumerator FadeOutTimer() {
        yield return new WaitForSeconds(Duration);

        var animator = GetComponent<Animator>();
        animator.SetTrigger("FadeOut");
    }

    private void Touch_Event(object sender, TouchEventArgs e) {

        foreach (var touch in e.Touches) {
            if (!touch.WasDown) {
                var worldPosition = Camera.main.ScreenToWorldPoint(touch.Position);
                var precision = HitPrecision;
                if (GameLevel.Instance.IsBoosterEnabled(BoosterKind.BigTouch)) {
                    // this booster doubles the touch distance
                    precision *= BigTouchBooster.HitPrecisionFactor;
                }
                if (Vector2.Distance(worldPosition, transform.position) <= precision) {
                    // Stops the fade timer so it cannot retrigger the fade. Detaching then stops a
                    // second touch from collecting the same coin.
                    StopAllCoroutines();
                    FlyOut();
                    DetachFromEvents();
                    EventManager.CoinCollected.Raise(this, new System.EventArgs());
                    SoundManager.Instance.PlayCoin(CoinSound);
                    return;
                }
            }
        }
    }

    private void FlyOut() {
        var animator = GetComponent<Animator>();
        animator.SetTrigger("FadeOut");

        // The corner comes from ScreenHelper's Left and Bottom edges. DOTween moves the coin there
        // over FlyOutDuration seconds.
        var target = new Vector3(ScreenHelper.Instance.Left, ScreenHelper.Instance.Bottom);
        transform.DOMove(target, duration: FlyOutDuration);
    }

    private void Update() {
        // These values are degrees per frame at 60 fps, scaled by the frame time. With XSpeed 5,
        // that is 5 degrees per frame at 60 fps, or 300 degrees per second at any frame rate.
        var speedXPerCall = Time.deltaTime * 60 * XSpeed;
        var speedYPerCall = Time.deltaTime * 60 * YSpeed;
        var speedZPerCall = Time.deltaTime * 60 * ZSpeed;
        transform.Rotate(speedXPerCall, speedYPerCall, speedZPerCall);
    }

    public void Destroy() {
        Destroy(gameObject);
    }
}
