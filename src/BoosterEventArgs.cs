using System;
using UnityEngine;


// booster was added
public class BoosterAddedEventArgs : EventArgs

{
    public BoosterAddedEventArgs()
    {

    }

    /// <summary>
    /// Null until the publisher assigns it before raising the event.
    /// </summary>
    public Booster Booster { get; set; }
}

// booster was deactivated (and removed)
public class BoosterDeactivatedEventArgs : EventArgs
{
    public BoosterDeactivatedEventArgs()
    {

    }

    public Booster Booster { get; set; }
}
