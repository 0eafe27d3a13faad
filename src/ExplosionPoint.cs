/*
 * Wraps one pooled particle effect. The constructor takes an object from the "ExplosionPoint"
 * pool, places it, parents it and sets its colour, and Disable hands it back to the pool.
 */
using UnityEngine;

public class ExplosionPoint
{
    /// <summary>
    /// Uses the parent's current world position as the spawn point.
    /// </summary>
    public ExplosionPoint(Color explosionColor, GameObject parent) : this(parent.transform.position, explosionColor, parent) { }

    public ExplosionPoint(Vector3 position, Color explosionColor, GameObject parent)
    {
        ExplosionPointFX = ObjectPoolManager.GetPool("ExplosionPoint").GetPooledObject();
        ExplosionPointFX.transform.position = position;
        // Passing true keeps the world position just set instead of reinterpreting it relative to
        // the parent.
        ExplosionPointFX.transform.SetParent(parent.transform, true);
        ExplosionPointFX.SetActive(true);
        ParticleSystem = ExplosionPointFX.GetComponent<ParticleSystem>();
        ParticleSystem.startColor = explosionColor;

        if (TutorialManager.Instance.IsActive<RocketSplitterTutorial>())
        {
            ExplosionPointFX.AddComponent<UnscaledParticleSystemController>();
        }
    }

    public Transform ExplosionAnchor { get; set; }
    public GameObject ExplosionPointFX { get; set; }
    public ParticleSystem ParticleSystem { get; private set; }

    public void UpdateColor(Color color)
    {
        ParticleSystem.startColor = color;
    }

    internal void Disable()
    {
        ObjectPoolManager.ReturnToPool(ExplosionPointFX);
    }
}
