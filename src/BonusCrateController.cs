/*
 * Runs one bonus balloon from launch to removal. Start picks a booster kind from the enabled
 * groups, shows the matching visual and announces the launch. Update pulls the rigidbody toward a
 * random point above the screen top. The balloon ends in one of three ways: a touch pops it, a
 * laser call destroys it, or it leaves the game area. Each way raises BonusBalloonDestroyed with
 * ByPlayer set accordingly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BonusCrateController : MonoBehaviour {
    /// <summary>
    /// Static, so it is shared by every balloon. This keeps two consecutive balloons from offering
    /// the same kind.
    /// </summary>
    private static BoosterKind? _lastBoosterKind;

    public GameObject GoodBonus;
    public GameObject BadBonus;
    public GameObject InstantBonus;
    public GameObject FloatingText;
    public AudioClip BalloonInflateSound;

    public float HitPrecision = 2f;
    public float MaxMovementX = 5f;
    public float ForceStrength = 0.15f;

    private Rigidbody _rigidBody;
    private Vector3 _destination;

    public bool GoodBoosterDisabled { get; set; }
    public bool BadBoosterDisabled { get; set; }
    public bool InstantBoosterDisabled { get; set; }

    public BoosterKind BoosterKind { get; private set; }

    private void Awake() {
        AttachToEvents();
    }

    private void Start() {
        _rigidBody = GetComponent<Rigidbody>();
        InitBoosterKind();
        InitDestination();
        SoundManager.Instance.PlayBalloonInflate(BalloonInflateSound);
        EventManager.BonusBalloonLaunched.Raise(this, new BonusBalloonEventArgs { BoosterKind = BoosterKind });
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

    /// <summary>
    /// Ignored while game time is stopped. Only touches with WasDown false are tested. The test is
    /// a 2D distance, so depth is ignored. The loop returns on the first hit, so one event pops the
    /// balloon once.
    /// </summary>
    private void Touch_Event(object sender, TouchEventArgs e) {
        if (GameManager.Instance.IsTimeStopped) {
            return;
        }

        foreach (var touch in e.Touches) {
            if (!touch.WasDown) {
                var worldPosition = Camera.main.ScreenToWorldPoint(touch.Position);
                if (Vector2.Distance(worldPosition, transform.position) <= HitPrecision) {
                    EventManager.BonusBalloonDestroyed.Raise(this, new BonusBalloonDestroyedEventArgs { BoosterKind = BoosterKind, ByPlayer = true });
                    LaunchFloatingText();
                    FadeOut();
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Unlike a touch, this shows no floating text and reports ByPlayer false.
    /// </summary>
    public void DestroyedByLaser() {
        EventManager.BonusBalloonDestroyed.Raise(this, new BonusBalloonDestroyedEventArgs { BoosterKind = BoosterKind, ByPlayer = false });
        FadeOut();
    }

    /// <summary>
    /// The target x stays within MaxMovementX of the spawn x and is clamped to the camera's half
    /// width. For example, spawn x 4, MaxMovementX 5 and half width 3 give a range of max(-1,-3)=-1
    /// to min(9,3)=3. The target y is fixed at 3 units above the screen top.
    /// </summary>
    private void InitDestination() {
        var centerY = ScreenHelper.Instance.Top + 3;
        var cameraWidthHalfInUnits = ScreenHelper.Instance.CameraWidthHalfInUnits;
        var left = Math.Max(transform.position.x - MaxMovementX, -cameraWidthHalfInUnits);
        var right = Math.Min(transform.position.x + MaxMovementX, cameraWidthHalfInUnits);
        var centerX = UnityEngine.Random.Range(left, right);
        _destination = new Vector3(centerX, centerY);
    }
    
    /// <summary>
    /// Gathers the enabled groups, then removes each kind the current difficulty disables. It then
    /// drops the previous kind and picks uniformly. At least one kind must remain after all
    /// filtering for ElementAt to succeed.
    /// </summary>
    private BoosterKind GetRandomBoosterKind() {
        var availableBoosters = new List<BoosterKind>();

        if (!GoodBoosterDisabled) {
            availableBoosters.AddRange(Booster.GoodBoosters);
        }
        if (!BadBoosterDisabled) {
            availableBoosters.AddRange(Booster.BadBoosters);
        }
        if (!InstantBoosterDisabled) {
            availableBoosters.AddRange(Booster.InstantBoosters);
        }

        // remove disabled boosters returned by Difficulty
        var boostersToRemove = Difficulty.Current.DisabledBoosters;
        foreach (var booster in boostersToRemove) {
            // List.Remove drops only the first matching entry.
            availableBoosters.Remove(booster);
        }

        // take out last used booster
        var availableBoostersExcludingLastBooster = _lastBoosterKind != null 
            ? availableBoosters.Where(cur => cur != _lastBoosterKind.Value).ToList() 
            : availableBoosters;

        var boosterKind = availableBoostersExcludingLastBooster.ElementAt(UnityEngine.Random.Range(0, availableBoostersExcludingLastBooster.Count));
        _lastBoosterKind = boosterKind;

        return boosterKind;
    }

    private void InitBoosterKind() {
        BoosterKind = GetRandomBoosterKind();
        // Exactly one visual is shown, assuming each kind belongs to a single group.
        GoodBonus.SetActive(Booster.IsGoodBooster(BoosterKind));
        BadBonus.SetActive(Booster.IsBadBooster(BoosterKind));
        InstantBonus.SetActive(Booster.IsInstantBooster(BoosterKind));
    }

    public void Destroy() {
        Destroy(gameObject);
    }

    private void Update() {
        // The direction is normalized before z is zeroed. Because of that, any z difference
        // shortens the applied force below ForceStrength.
        var force = (_destination - transform.position).normalized * ForceStrength;
        force.z = 0;
        var position = transform.position + new Vector3(0f, -1f); // move the point of force a bit down, so that the balloon rotates (reflects the movement via parabel)
        _rigidBody.AddForceAtPosition(force, position, ForceMode.Force);
        CheckIsOutsideBounds();
    }

    private void CheckIsOutsideBounds() {
        // The point tested is 3 units below the centre. The balloon is therefore removed only once
        // that lower point has also left the game area.
        var isInGameArea = ScreenHelper.IsInGameArea(new Vector3(transform.position.x, transform.position.y - 3));
        if (!isInGameArea) {
            EventManager.BonusBalloonDestroyed.Raise(this, new BonusBalloonDestroyedEventArgs { BoosterKind = BoosterKind, ByPlayer = false });
            Destroy(gameObject);
        }
    }

    private void LaunchFloatingText() {
        var floatingText = Instantiate(FloatingText, transform.position, Quaternion.identity);
        floatingText.GetComponent<FloatingTextController>().SetText(Booster.GetBoosterText(BoosterKind));
    }

    private void FadeOut() {
        // Detaching here, before the animation finishes, stops later touches from reporting the
        // balloon destroyed a second time.
        EventManager.Touch.DetachHandler(Touch_Event);
        var animator = GetComponent<Animator>();
        animator.SetTrigger("FadeOut");
    }
}
