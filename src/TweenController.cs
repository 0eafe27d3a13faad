using DG.Tweening;
using System.Linq;
using UnityEngine;

public class TweenController : MonoBehaviour
{
    public float ExtendsRight { get; private set; }
    public float ExtendsLeft { get; private set; }
    public float MaxPositionX { get { return transform.position.x + ExtendsRight; } }
    public float MinPositionX { get { return transform.position.x + ExtendsLeft;  } }

    public float DefaultDuration;

    public void Destroy()
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// Call after the object is placed; the extents depend on transform.position at that moment.
    /// </summary>
    internal void Init()
    {
        var path = GetComponent<DOTweenPath>();
        // Extents come from the path waypoints relative to the current x, with the start itself
        // (offset 0) as a bound. Example: x = 1, waypoints at -2 and 3 give ExtendsRight = max(0,
        // 2) = 2 and ExtendsLeft = min(0, -3) = -3.
        ExtendsRight = Mathf.Max(0, path.wps.Max(cur => cur.x) - transform.position.x);
        ExtendsLeft = Mathf.Min(0, path.wps.Min(cur => cur.x) - transform.position.x);
    }
}
