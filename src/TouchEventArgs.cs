/*
 * Payload for EventManager.Touch, exposing a sequence of TouchInfo entries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TouchEventArgs : EventArgs
{
    public TouchEventArgs()
    {

    }

    public IEnumerable<TouchInfo> Touches { get; set; }
}
