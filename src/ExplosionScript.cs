/*
 * Moves one effect point per tagged child anchor toward that anchor. Each point's particles stop
 * once it arrives, and the object destroys itself when every point has arrived and its particles
 * have died. Start can delay setup by StartDelay seconds. Movement uses unscaled time, so it runs
 * while the game's time scale is slowed. A frozen explosion skips the movement and jumps each
 * point to its end state.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
public class ExplosionScript : MonoBehaviour {
    public float StartDelay { get; internal set; }

    public bool IsFrozen { get; set; }

    public Color ExplosionColor;
    public float Speed;

    private Animator _lightAnimator;
    private Light _explosionLight;
    private List<ExplosionPoint> _explosionPoints;
    private bool _isInitialized;

    private IEnumerable<Transform> _ExplosionAnchors;
    private float _ExtendsX;

    public IEnumerable<Transform> ExplosionAnchors {
        get {
            // Built once and cached. The list includes this object's own transform if it carries
            // the tag.
            if (_ExplosionAnchors == null) {
                _ExplosionAnchors = gameObject.GetComponentsInChildren<Transform>().Where(cur => cur.tag == "ExplosionTag").ToList();
            }
            return _ExplosionAnchors;
        }
    }

    public float ExtendsX {
        get {
            // A value of zero means not yet computed. A set of anchors with zero width is
            // therefore recomputed on each read.
            if (_ExtendsX == 0f) {
                var min = ExplosionAnchors.Min(cur => cur.position.x);
                var max = ExplosionAnchors.Max(cur => cur.position.x);
                _ExtendsX = max - min;
            }
            return _ExtendsX;
        }
    }

    private void Start() {
        _explosionLight = GetComponentInChildren<Light>();
        _explosionLight.color = ExplosionColor;
        _explosionLight.enabled = false;
        _lightAnimator = _explosionLight.GetComponent<Animator>();
        if (StartDelay > 0) {
            StartCoroutine(DelayInitExplosion());
        }
        else {
            InitExplosion();
        }
    }

    private IEnumerator DelayInitExplosion() {
        yield return new WaitForSeconds(StartDelay);
        InitExplosion();
    }

    private void InitExplosion() {
        _explosionLight.enabled = true;
        _explosionPoints = new List<ExplosionPoint>();
        foreach (var anchor in ExplosionAnchors) {
            _explosionPoints.Add(new ExplosionPoint(ExplosionColor, gameObject) { ExplosionAnchor = anchor });
        }
        _isInitialized = true;
        // A frozen explosion shows its end state as soon as its points exist, delayed or not.
        if (IsFrozen) {
            SimulateEndStateParticleSystems();
        }
    }

    private void Update() {
        // Before setup, _explosionPoints is still null, so Update must not touch it.
        if (!_isInitialized || IsFrozen) {
            return;
        }

        var canDestroy = true;
        foreach (var explosionPoint in _explosionPoints) {
            // A point within 0.1 units of its anchor counts as arrived.
            var isNotInPosition = Vector3.Distance(explosionPoint.ExplosionPointFX.transform.position, explosionPoint.ExplosionAnchor.transform.position) > 0.1;

            if (isNotInPosition) {
                // Each frame moves a fraction of the remaining distance, which eases the point in.
                // For example, Speed 5 at 0.02 s per frame gives a step of 0.1, covering 10% of
                // the gap.
                var step = Speed * Time.unscaledDeltaTime;
                explosionPoint.ExplosionPointFX.transform.position = Vector3.Lerp(explosionPoint.ExplosionPointFX.transform.position, explosionPoint.ExplosionAnchor.transform.position, step);
                canDestroy = false;
            }
            else {
                var particles = explosionPoint.ParticleSystem;
                // Stop halts emission only. Existing particles keep the explosion alive until they
                // are gone.
                particles.Stop();
                if (particles.IsAlive() && particles.particleCount > 0) {
                    canDestroy = false;
                }
            }
        }

        if (canDestroy) {
            Destroy();
        }
    }

    private void SimulateEndStateParticleSystems() {
        foreach (var explosionPoint in _explosionPoints) {
            explosionPoint.ExplosionPointFX.transform.position = explosionPoint.ExplosionAnchor.transform.position;
            // Advances each system to one second before its duration, so a frozen explosion shows
            // an almost finished burst.
            explosionPoint.ParticleSystem.Simulate(explosionPoint.ParticleSystem.duration - 1);
        }
    }

    public void Destroy() {
        foreach (var explosionPoint in _explosionPoints) {
            explosionPoint.Disable();
        }
        Destroy(gameObject);
    }
}
