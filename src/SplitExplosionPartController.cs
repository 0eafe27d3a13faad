/*
 * Represents one part of a split explosion. Its sprite fades over the duration of the parent's
 * DOTweenPath, and a touch can explode it. On each touch event, a new touch, or any touch while
 * the Swipe booster is on, explodes the part if it lands within the difficulty's
 * RocketHitPrecision, which BigTouch scales. Exploding, finishing the fade and Disable all
 * deactivate the part. The first two raise SplitterPartDestroyed, marked as player-destroyed only
 * on an explosion, which the parent controller tallies.
 */
using System;
using System.Collections;
using UnityEngine;

public class SplitExplosionPartController : MonoBehaviour
{
    private static readonly Color FadeOutColor = new Color(0.1f, 0.1f, 0.1f, 0.1f);
    private const float SplitExplosionExtendsX = 4f;

    public GameObject ExplosionEffect { get; set; }
    public float FadeOutDuration { get; private set; }
    public AudioClip[] ExplosionClips;
    public System.Action BeforeFadeOutAction { get; set; }
    public float BeforeFadeOutActionOffset { get; set; }
    public bool WasDestroyedByPlayer { get; private set; }
    public bool IsDisabled { get; private set; }

    private Color _startColor;
    private SpriteRenderer _spriteRenderer;

    void Awake()
    {
        // Default window of 0.3 seconds before the fade ends.
        BeforeFadeOutActionOffset = .3f;
        AttachToEvents();
    }

    private void AttachToEvents()
    {
        EventManager.Touch.AttachHandler(Touch_Event);
    }

    private void DetachFromEvents()
    {
        EventManager.Touch.DetachHandler(Touch_Event);
    }

    private void OnDestroy()
    {
        DetachFromEvents();
        StopAllCoroutines();
    }

    void Start()
    {
        FadeOutDuration = GetComponentInParent<DG.Tweening.DOTweenPath>().duration;
        _spriteRenderer = GetComponentInChildren<SpriteRenderer>();
        _startColor = _spriteRenderer.color;
        StartCoroutine(FadeOut());
    }

    private IEnumerator FadeOut()
    {
        var time = 0f;

        while (time < FadeOutDuration)
        {
            // Runs on every frame inside the window, not once. With a 2 second fade and a 0.3
            // offset, it runs each frame after about 1.7 seconds.
            if (BeforeFadeOutAction != null && FadeOutDuration - time < BeforeFadeOutActionOffset)
            {
                BeforeFadeOutAction();
            }

            time += Time.deltaTime;
            // On the last frame time / FadeOutDuration can pass 1; Color.Lerp clamps it. A zero
            // duration skips the loop entirely.
            _spriteRenderer.color = Color.Lerp(_startColor, FadeOutColor, time / FadeOutDuration);
            yield return null;
        }

        // Deactivated before raising the event, so the parent's all-inactive check counts this
        // part.
        gameObject.SetActive(false);
        EventManager.SplitterPartDestroyed.Raise(this, new SplitterDestroyedEventArgs() { Position = transform.position, WasDestroyedByPlayer = false });
    }

    private void Touch_Event(object sender, TouchEventArgs e)
    {
        foreach (var touch in e.Touches)
        {
            // WasDown is false only on the frame a finger first touches.
            if (!touch.WasDown || GameLevel.Instance.IsBoosterEnabled(BoosterKind.Swipe))
            {
                var touchPosition = Camera.main.ScreenToWorldPoint(touch.Position);
                var distance = GameManager.Instance.CurrentDifficulty.RocketHitPrecision;

                if (GameLevel.Instance.IsBoosterEnabled(BoosterKind.BigTouch))
                    distance *= BigTouchBooster.HitPrecisionFactor;

                if (Vector2.Distance(touchPosition, transform.position) <= distance)
                {
                    Explode();
                    // Stops after one hit, since Explode has already detached this handler.
                    return;
                }
            }
        }
    }

    public void Explode()
    {
        // Detaching and stopping the fade keeps the part from exploding twice or also reporting a
        // fade-out.
        DetachFromEvents();
        StopAllCoroutines();

        var obj = Instantiate(ExplosionEffect, transform.position, Quaternion.identity);
        var explosion = obj.GetComponentInChildren<ExplosionScript>();
        explosion.ExplosionColor = Constants.GetRandomExplosionColor();

        // Deactivated before the event for the same all-inactive check in the parent.
        gameObject.SetActive(false);
        WasDestroyedByPlayer = true;

        EventManager.SplitterPartDestroyed.Raise(this, new SplitterDestroyedEventArgs() { Position = transform.position, WasDestroyedByPlayer = WasDestroyedByPlayer });
        SoundManager.Instance.RandomizeSfx(ExplosionClips);
    }

    internal void Disable()
    {
        DetachFromEvents();
        StopAllCoroutines();

        // Raises no event, so the parent only notices this part when another part reports.
        WasDestroyedByPlayer = false;
        IsDisabled = true;
        gameObject.SetActive(false);
    }
}
