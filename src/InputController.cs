/*
 * Each frame builds a list of at most MaxTouchCount current touches and raises EventManager.Touch
 * with it. TouchInfo objects from the previous frame are reused, matched by finger id. WasDown
 * therefore marks fingers that were already down on the previous frame, which lets handlers tell
 * new taps from held touches.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class InputController : MonoBehaviour
{
    public int MaxTouchCount = 2;

    public static InputController Instance { get; private set; }

    IEnumerable<TouchInfo> _lastTouches;

    void Awake()
    {
        Instance = this;
        _lastTouches = new List<TouchInfo>();
    }

    void Update()
    {
        UpdateTouches();
    }

    private void UpdateTouches()
    {
        var touches = new List<TouchInfo>();

        foreach (var touch in Input.touches)
        {
            // Fingers lifted since the last frame find no match here and drop out of the new list.
            var lastTouch = _lastTouches.FirstOrDefault(cur => cur.FingerId == touch.fingerId);

            if (lastTouch == null)
            {
                lastTouch = new TouchInfo() { FingerId = touch.fingerId };
            }
            else
            {
                lastTouch.WasDown = true;
            }

            lastTouch.Position = touch.position;

            touches.Add(lastTouch);

            // Touches beyond the limit are ignored, e.g. the third finger with the default of 2.
            if (touches.Count == MaxTouchCount)
                break;
        }

        _lastTouches = touches.Where(cur => cur != null).ToList();
        EventManager.Touch.Raise(this, new TouchEventArgs() { Touches = _lastTouches });
    }
}

public class TouchInfo
{
    public bool WasDown { get; set; }
    public Vector3 Position { get; set; }
    public int? FingerId { get; set; }
}
