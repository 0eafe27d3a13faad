/*
 * Snaps a horizontal store list so the button nearest CenterReference becomes selected and, when
 * not dragging, eases to the centre. Update does nothing until Init supplies the buttons.
 * StartDrag and EndDrag pause snapping, and SnappingFinishedAction fires once per drag when the
 * scroll slows below the threshold.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class StoreScrollController : MonoBehaviour
{
    public RectTransform ScrollingPanel;
    public RectTransform CenterReference;

    public ScrollRect ScrollRect;
    public float SnappingSpeed = 10f;

    public Action<StoreButtonController> SnappingFinishedAction { get; set; }
    public Action<StoreButtonController> SelectedItemChangedAction { get; set; }        
    public float SnappingFinishedThreshold = 20f;

    /// <summary>
    /// True means the finished action is spent; StartDrag resets it so each drag reports at most
    /// once.
    /// </summary>
    private bool _finishedActionFired = true;

    private float[] _distances;
    private float[] _distanceRepositions;

    private List<StoreButtonController> _buttons;

    private bool _isDragging;
    private bool _isInitialized;

    private int _centerButtonIndex = 0;

    public int CurrentCenterButtonIndex
    {
        get { return _centerButtonIndex; }
    }

    public StoreButtonController CurrentCenterButton
    {
        get { return _buttons != null ? _buttons[_centerButtonIndex] : null; }
    }
    
    internal void Init(List<StoreButtonController> buttons)
    {
        _buttons = buttons;

        _distances = new float[_buttons.Count];
        _distanceRepositions = new float[_buttons.Count];

        // Selects the middle button: 5 buttons give index 2, and 4 buttons also give index 2.
        UpdateStoreButtons(_buttons.Count / 2); //center

        _isInitialized = true;
    }

    private void UpdateStoreButtons(int centerButtonIndex)
    {
        // Skips the refresh and SelectedItemChangedAction when the index is unchanged.
        if (_centerButtonIndex == centerButtonIndex)
        {
            return;
        }

        _centerButtonIndex = centerButtonIndex;

        for (var i = 0; i < _buttons.Count; i++)
        {
            _buttons[i].IsSelected = (i == _centerButtonIndex);
        }

        if (SelectedItemChangedAction != null)
        {
            SelectedItemChangedAction(CurrentCenterButton);
        }
    }

    void Update()
    {
        if (!_isInitialized)
        {
            return;
        }

        for (var i = 0; i < _buttons.Count; i++)
        {
            _distanceRepositions[i] = CenterReference.position.x - _buttons[i].transform.position.x;
            _distances[i] = Mathf.Abs(_distanceRepositions[i]);
        }

        float minDistance = Mathf.Min(_distances);

        var currentStoreButtonIndex = 0;

        for (var a = 0; a < _buttons.Count; a++)
        {
            // On a tie, the last matching index wins, because later equal distances overwrite it.
            if (minDistance == _distances[a])
            {
                currentStoreButtonIndex = a;
            }
        }

        if (currentStoreButtonIndex != _centerButtonIndex)
        {
            UpdateStoreButtons(currentStoreButtonIndex);
        }

        if (_isDragging)
        {
            return;
        }

        // Once the nearest button sits exactly on the reference, easing and the finished check
        // stop.
        if (minDistance < Mathf.Epsilon)
        {
            return;
        }

        // Eases the panel's x toward the negative of the centre button's local x.
        LerpToButton(-_buttons[_centerButtonIndex].transform.localPosition.x);

        if (!_finishedActionFired && SnappingFinishedAction != null)
        {
            if (ScrollRect.velocity.magnitude < SnappingFinishedThreshold)
            {
                SnappingFinishedAction(_buttons[_centerButtonIndex]);
                _finishedActionFired = true;
            }
        }
    }

    void LerpToButton(float position)
    {
        // Moves a fixed share of the gap each frame. At 60 fps and speed 10 that share is about
        // 0.17, so a 300 unit gap shrinks to about 250.
        var newX = Mathf.Lerp(ScrollingPanel.localPosition.x, position, Time.deltaTime * SnappingSpeed);

        ScrollingPanel.localPosition = new Vector2(newX, ScrollingPanel.localPosition.y);
    }

    public void CenterItem(FireworksStoreItem item)
    {
        var button = _buttons.FirstOrDefault(cur => cur.StoreItem == item);

        if(button != null)
        {
            // Jumps without easing, and the next Update picks the selection from the new
            // distances. An item with no button leaves the panel in place.
            ScrollingPanel.localPosition = new Vector2(-button.transform.localPosition.x, ScrollingPanel.localPosition.y);
        }
    }

    public void StartDrag()
    {
        _isDragging = true;
        _finishedActionFired = false;
    }

    public void EndDrag()
    {
        _isDragging = false;
    }
}
