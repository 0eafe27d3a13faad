using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Wraps the EventHandler for a specific type 
/// </summary>
/// <typeparam name="T"></typeparam>
public class EventWrapper<T> where T : EventArgs
{
    /// <summary>
    /// Raise calls every early handler, then every normal one, then every late one, each list in
    /// attach order.
    /// </summary>
    private List<EventHandler<T>> _normalHandlers = new List<EventHandler<T>>();
    private List<EventHandler<T>> _earlyHandlers = new List<EventHandler<T>>();
    private List<EventHandler<T>> _lateHandlers = new List<EventHandler<T>>();

    /// <summary>
    /// raise the generic typed event
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="args"></param>
    public void Raise(object sender, T args)
    {
        //copy the lists since attach and detach can modify the lists
        foreach (EventHandler<T> early in _earlyHandlers.ToList())
        {
            // An exception thrown by a handler stops every remaining handler, including the later
            // lists.
            early(sender, args);
        }

        // Each list is copied only when its loop starts, so a handler attached to this list by an
        // early handler still runs in this Raise.
        foreach (EventHandler<T> normal in _normalHandlers.ToList())
        {
            normal(sender, args);
        }

        foreach (EventHandler<T> late in _lateHandlers.ToList())
        {
            late(sender, args);
        }
    }

    /// <summary>
    /// Duplicates are kept, so attaching twice calls the handler twice per Raise; a priority
    /// outside the three values is ignored.
    /// </summary>
    public void AttachHandler(EventHandler<T> handler, HandlerPriority priority= HandlerPriority.Normal)
    {
        if (priority == HandlerPriority.Normal)
        {
            _normalHandlers.Add(handler);
        }
        else if (priority == HandlerPriority.Early)
        {
            _earlyHandlers.Add(handler);
        }
        else if (priority == HandlerPriority.Late)
        {
            _lateHandlers.Add(handler);
        }
    }

    /// <summary>
    /// Remove takes out one occurrence per list, so a handler attached twice needs two detaches;
    /// detaching an absent handler does nothing.
    /// </summary>
    public void DetachHandler(EventHandler<T> handler)
    {
        _normalHandlers.Remove(handler);
        _earlyHandlers.Remove(handler);
        _lateHandlers.Remove(handler);
    }
}
