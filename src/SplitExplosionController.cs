/*
 * Groups the part controllers that are children of one split explosion; they are collected once in
 * Awake. ExplodeAll explodes every part that is still active. Each part reports its end through
 * SplitterPartDestroyed. Once all parts in this group are inactive, the controller raises
 * SplitterDestroyed with its position and destroys itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SplitExplosionController : MonoBehaviour
{
    public IEnumerable<SplitExplosionPartController> SplitParts { get; private set; }

    void Awake()
    {
        AttachToEvents();
        SplitParts = GetComponentsInChildren<SplitExplosionPartController>();
    }

    private void AttachToEvents()
    {
        EventManager.SplitterPartDestroyed.AttachHandler(SplitterPartDestroyed_Event);
    }

    private void DetachFromEvents()
    {
        EventManager.SplitterPartDestroyed.DetachHandler(SplitterPartDestroyed_Event);
    }

    private void OnDestroy()
    {
        DetachFromEvents();
    }

    public void ExplodeAll()
    {
        // Parts already tapped, faded out or disabled are inactive and stay out of it.
        foreach (var splitPart in SplitParts.Where(cur => cur.gameObject.activeSelf))
        {
            splitPart.Explode();
        }
    }

    void SplitterPartDestroyed_Event(object sender, SplitterDestroyedEventArgs e)
    {
        var controller = sender as SplitExplosionPartController;

        // The event is shared by every split explosion, so parts belonging to other groups are
        // ignored here.
        if (SplitParts.Contains(controller))
        {
            if (SplitParts.All(cur => !cur.gameObject.activeSelf))
            {
                // True only if each part was exploded by the player or disabled; a single part
                // that faded out makes it false.
                var notAllDestroyedByPlayer = SplitParts.All(cur => cur.WasDestroyedByPlayer || cur.IsDisabled);

                EventManager.SplitterDestroyed.Raise(this, new SplitterDestroyedEventArgs() { Position = transform.position, SplitExplosion = this, WasDestroyedByPlayer = notAllDestroyedByPlayer });
                Destroy(gameObject);
            }
        }
    }
}
