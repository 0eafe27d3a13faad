using System;
using UnityEngine;


/// <summary>
/// counts down to zero, then optionally restarts. 
/// </summary>
public class CountDown
{
    int _Max;
    int _Min;
    int _CurrentCount;

    bool _autoRestart;

    /// <summary>
    /// Counts down to zero. Resets to the specified value
    /// </summary>
    public CountDown(int value)
        : this(value, value, true)
    {
    }

    /// <summary>
    /// Counts down to zero. Resets to the specified value
    /// </summary>
    public CountDown(int value, bool automaticRestart)
        : this(value, value, automaticRestart)
    {
    }

    /// <summary>
    /// counts down to zero, and restarts to a randow number within the specified range.
    /// </summary>
    public CountDown(int min, int max, bool automaticRestart)
    {
        _autoRestart = automaticRestart;
        Set(min, max);
        Restart();
    }

    public bool IsPaused { get; set; }

    /// <summary>
    /// Ready at zero or below, not while paused and only with a valid range.
    /// </summary>
    public bool IsReady
    {
        get { return !IsPaused && IsSet && !(_CurrentCount > 0); }
    }

    bool IsSet
    {
        get { return _Max >= _Min && !(_Min < 0); }
    }

    /// <summary>
    /// Throws on a negative min or on min above max, and unpauses.
    /// </summary>
    public void Set(int min, int max)
    {
        if (min > max || min < 0)
            throw new ArgumentException();

        _Min = min;
        _Max = max;
        IsPaused = false;

    }

    public void Restart()
    {
        if (IsSet)
            _CurrentCount = UnityEngine.Random.Range(_Min, _Max + 1);
    }

    /// <summary>
    /// decrements the count by one.  used as a timer in update.
    /// </summary>
    public void UpdateCount()
    {
        UpdateCount(-1);
    }

    /// <summary>
    /// changes the count by the given amount
    /// </summary>
    public void UpdateCount(int change)
    {
        if (IsPaused)
            return;

        // With autoRestart the count is reset before it changes. Example: CountDown(3) runs 3, 2,
        // 1, 0, then restarts to 3 and steps to 2.
        if (_autoRestart && IsReady)
            Restart();

        _CurrentCount += change;
    }
}
