/*
 * Generic old/new value pair used for the game state, difficulty and multiplier events.
 */
using UnityEngine;

public class ValueChangedEventArgs<T> : System.EventArgs
{
    public ValueChangedEventArgs()
    {

    }

    public T Old { get; set; }
    public T New { get; set; }
}
