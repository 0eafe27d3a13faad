/*
 * Steps the attached particle system, with its children, by real elapsed time each frame. It keeps
 * animating even when the game's time scale is zero.
 */
using UnityEngine;

public class UnscaledParticleSystemController : MonoBehaviour {
    private ParticleSystem _particleSystem;

    private void Awake() {
        _particleSystem = GetComponent<ParticleSystem>();
    }

    private void Update () {
        _particleSystem.Simulate(Time.unscaledDeltaTime, withChildren: true, restart: false);
    }
}
