/*
 * Counts a float time down from a random value between Min and Max. IsReady turns true at zero or
 * below and stays so, because UpdateTime stops subtracting, until Restart or Set picks a new time.
 * Disable sets both bounds to zero, which makes the timer ready at once.
 */
using System;
using UnityEngine;

public class Timer
{
    public Timer(float min, float max)
    {
        Set(min, max);
        Restart();
    }

    public float Min { get; private set; }
    public float Max { get; private set; }

    public float CurrentTime { get; private set; }

    public bool IsReady
    {
        get { return IsSet && CurrentTime <= 0; }
    }

    public bool IsSet
    {
        get { return Max >= Min && Min >= 0; }
    }

    public void Set(float min, float max)
    {
        if (max < min || min < 0)
            throw new ArgumentException();

        Min = min;
        Max = max;
        Restart();
    }

    public void Restart()
    {
        if (IsSet)
            CurrentTime = UnityEngine.Random.Range(Min, Max);
    }

    public void UpdateTime(float deltaTime)
    {
        // The time stops at the first value at or below zero, e.g. 0.1 minus 0.25 leaves -0.15.
        if (!IsReady)
            CurrentTime -= deltaTime;
    }

    internal void Disable()
    {
        Set(0, 0);
    }
}
