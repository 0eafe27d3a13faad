/*
 * Drives one rocket: its color by kind, optional cloaking fade-in, tap hits, and what happens when
 * it flies past the top of the screen. Touch events are handled only while the rocket is enabled
 * and can trigger Explode. Explode either spawns a normal explosion or, for splitter kinds, a
 * split explosion whose parts inherit this rocket's effect. Each destruction is announced through
 * RocketDestroyed with the position and whether the player caused it and whether score is ignored.
 * RocketKind must be set before the object is enabled, since OnEnable reads it and OnDisable
 * resets it to None.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

public class RocketController : MonoBehaviour
{
    /// <summary>
    /// Horizontal offset, in world units, tested on each side to decide which split explosion
    /// layout fits on screen.
    /// </summary>
    private const float RocketSplitExplosionExtends = 4.0f;
    public Color SpecialColor;
    public Color SpecialSplitterColor;

    public Color CrazyColor;
    public Color CrazySplitterColor;

    public Color SplitterColor;

    public GameObject ExplosionEffect;
    public GameObject[] SplitExplosionsCenter;
    public GameObject[] SplitExplosionsLeft;
    public GameObject[] SplitExplosionsRight;
    public AudioClip[] ExplosionClips;

    private Color _currentRocketColor;
    private Color _tipColor;
    private System.Collections.Generic.List<ParticleSystem> _childParticleSystems;
    private Light _rocketLight;
    private SpriteRenderer _rocketTipRender;
    private bool _scaledDown;

    public RocketKind RocketKind { get; set; }
    public SplitExplosionController ActiveSplitExplosion { get; private set; }

    public bool IsSplitter
    {
        get
        {
            return RocketKind == RocketKind.Splitter || RocketKind == RocketKind.SpecialSplitter || RocketKind == RocketKind.CrazySplitter;
        }
    }

    public GameObject ParentPath
    {
        get
        {
            return transform.parent != null ? transform.parent.gameObject : null;
        }
    }

    public bool IsCoinDrop
    {
        get { return this.RocketKind == RocketKind.CoinDrop || this.RocketKind == RocketKind.CrazyCoinDrop || this.RocketKind == RocketKind.SpecialCoinDrop; }
    }

    private void Awake()
    {
        _childParticleSystems = GetComponentsInChildren<ParticleSystem>().ToList();
        _rocketLight = GetComponentInChildren<Light>();
        _rocketTipRender = GetComponentInChildren<SpriteRenderer>();
        // The original tip color is kept so alpha changes can reuse its RGB values.
        _tipColor = _rocketTipRender.color;
    }

    internal void InitRotation()
    {
        transform.LookAt(transform.position, new Vector3(0, transform.position.y, transform.position.z));
    }

    void OnEnable()
    {
        EventManager.Touch.AttachHandler(Touch_Event);
        _currentRocketColor = Color.white;

        // Kinds not matched below, including None and the coin drops without a crazy or special
        // variant, stay white.
        if (RocketKind == RocketKind.CrazySplitter)
        {
            _currentRocketColor = CrazySplitterColor;
        }
        else if (RocketKind == RocketKind.Crazy || RocketKind == RocketKind.CrazyCoinDrop)
        {
            _currentRocketColor = CrazyColor;
        }
        else if (RocketKind == RocketKind.SpecialSplitter)
        {
            _currentRocketColor = SpecialSplitterColor;
        }
        else if (RocketKind == RocketKind.Special || RocketKind == RocketKind.SpecialCoinDrop)
        {
            _currentRocketColor = SpecialColor;
        }
        else if (RocketKind == RocketKind.Splitter)
        {
            _currentRocketColor = SplitterColor;
        }
        
        // With the Cloaking booster the rocket starts almost invisible and fades in later.
        if (GameLevel.Instance.IsBoosterEnabled(BoosterKind.Cloaking))
        {
            // min 10 default
            _currentRocketColor.a = 0.03921568627450980392156862745098f;
            StartCoroutine(UpdateCloaking());
        }

        SetRocketColor(_currentRocketColor);
        SetRocketTipAlpha(_currentRocketColor.a);
    }

    void OnDisable()
    {
        DetachFromEvents();
        RocketKind = RocketKind.None;
    }

    private void AttachToEvents()
    {
        EventManager.Touch.AttachHandler(Touch_Event);
    }

    private void DetachFromEvents()
    {
        EventManager.Touch.DetachHandler(Touch_Event);
    }

    void OnDestroy()
    {
        DetachFromEvents();
    }

    private IEnumerator UpdateCloaking()
    {
        // The fade begins only once the rocket reaches the lower edge of the low explosion area.
        // Alpha then rises by frame time, so full opacity takes about one second.
        yield return new WaitUntil(() => transform.position.y >= GameManager.Instance.ExplosionAreaHeight1);

        while (_currentRocketColor.a < 1)
        {
            _currentRocketColor.a += Time.deltaTime;
            SetRocketColor(_currentRocketColor);
            SetRocketTipAlpha(_currentRocketColor.a);
            yield return null;
        }
    }

    private void SetRocketTipAlpha(float alpha)
    {
        _rocketTipRender.color = new Color(_tipColor.r, _tipColor.g, _tipColor.b, alpha);
    }

    private void Touch_Event(object sender, TouchEventArgs e)
    {
        if (GameManager.Instance.IsTimeStopped)
            return;

        foreach (var touch in e.Touches)
        {
            // Touches that were already down are skipped, so only fresh presses hit unless the
            // Swipe booster is enabled.
            if (touch.WasDown && !GameLevel.Instance.IsBoosterEnabled(BoosterKind.Swipe))
                continue;

            var touchPosition = Camera.main.ScreenToWorldPoint(touch.Position);

            RaycastHit hit;
            if (Physics.Raycast(touchPosition, Vector3.forward, out hit))
            {
                // Anything hit closer to the camera than this rocket blocks the touch. The method
                // returns here, so the remaining touches in this event are ignored as well.
                if (hit.point.z < transform.position.z)
                {
                    return;

                }
            }

            float precision = GameManager.Instance.CurrentDifficulty.RocketHitPrecision;
            if (GameLevel.Instance.IsBoosterEnabled(BoosterKind.BigTouch))
            {
                // The hit radius comes from the current difficulty and is multiplied when BigTouch
                // is enabled.
                precision = precision * BigTouchBooster.HitPrecisionFactor;
            }

            // Vector2 distance ignores z and compares only the screen-plane position with the
            // radius.
            if (Vector2.Distance(touchPosition, transform.position) <= precision)
            {
                // A tap counts as a player kill that scores. Returning prevents a second explosion
                // from another touch in the same event.
                Explode(true, false);
                return;
            }
        }
    }

    private void SetRocketColor(Color color)
    {
        foreach (var ps in _childParticleSystems)
        {
            // Particles started earlier keep their color; only new ones use this start color.
            ps.startColor = color;
        }

        _rocketLight.color = color;
    }
  
    void Update()
    {
        // The check uses a point one unit below the transform as the nose, compared against the
        // screen top.
        float rocketNosePosition = transform.position.y - 1.0f;
        if (rocketNosePosition > ScreenHelper.Instance.Top)
        {
            if (GameLevel.Instance.IsBoosterEnabled(BoosterKind.Invincibility) || GameManager.Instance.DisableGaveOver)
            {
                // With Invincibility or game over disabled, the rocket is removed with IgnoreScore
                // and no position, so it scores nothing.
                EventManager.RocketDestroyed.Raise(this, new RocketDestroyedEventArgs()
                {
                    Rocket = this,
                    IgnoreScore = true,
                });

                return;
            }

            // This runs every frame while the rocket stays above; SetGameState drops the repeats.
            GameManager.Instance.SetGameState(GameState.GameOver);
        }
    }

    public void Explode(bool destroyedByPlayer, bool ignoreScore)
    {

        if (IsSplitter)
        {
            LaunchSplitExplosion();
            SoundManager.Instance.PlaySplitter();
        }
        else
        {
            var explosion = Instantiate(ExplosionEffect, transform.position, Quaternion.identity);
            var exp = explosion.GetComponentInChildren<ExplosionScript>();

            exp.ExplosionColor = Constants.GetRandomExplosionColor();

            SoundManager.Instance.RandomizeSfx(ExplosionClips);
        }

               

        // Raised after the visual effect for both kinds. The score side uses Position,
        // DestroyedByPlayer and IgnoreScore.
        EventManager.RocketDestroyed.Raise(this, new RocketDestroyedEventArgs()
        {
            Rocket = this,
            Position = transform.position,
            DestroyedByPlayer = destroyedByPlayer,
            IgnoreScore = ignoreScore,
        });
    }

    private void LaunchSplitExplosion()
    {
        // The point offset toward +x is tested first and selects the Left set when off-screen.
        // Otherwise an off-screen point toward -x selects the Right set, and the Center set is
        // used when both fit. Example: near the right edge, x + 4 leaves the game area, so a Left
        // prefab is used.
        var leftExplosionPos = new Vector3(transform.position.x + RocketSplitExplosionExtends, transform.position.y);
        var rightExplosionPos = new Vector3(transform.position.x - RocketSplitExplosionExtends, transform.position.y);

        var prefabToInstantiate = GetRandom(SplitExplosionsCenter);
        if (!ScreenHelper.IsInGameArea(leftExplosionPos))
        {
            prefabToInstantiate = GetRandom(SplitExplosionsLeft);
        }
        else if (!ScreenHelper.IsInGameArea(rightExplosionPos))
        {
            prefabToInstantiate = GetRandom(SplitExplosionsRight);
        }

        var splitExplosion = Instantiate(prefabToInstantiate, transform.position, Quaternion.identity);
        ActiveSplitExplosion = splitExplosion.GetComponent<SplitExplosionController>();

        // Give the splitter child the same visual explosion effect
        foreach (var split in ActiveSplitExplosion.SplitParts.Where(cur => !cur.IsDisabled))
        {
            split.ExplosionEffect = ExplosionEffect;
        }
    }

    private GameObject GetRandom(GameObject[] items)
    {
        // The int Random.Range excludes its upper bound, so any index is valid; the array must not
        // be empty.
        return items[UnityEngine.Random.Range(0, items.Length)];
    }
}
