/*
 * Base balloon payload holding a BoosterKind, used directly by EventManager.BonusBalloonLaunched.
 */
using System;
using UnityEngine;

public class BonusBalloonEventArgs : EventArgs
{
    public BonusBalloonEventArgs()
    {
    }

    public BoosterKind BoosterKind { get; set; }
}
