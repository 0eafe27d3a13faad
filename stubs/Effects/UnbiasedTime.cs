// Stand-in for the UnbiasedTime asset (a cheat-resistant clock), written for this project so the game builds and runs
// without it. Here it simply reads the device clock.
using System;

public class UnbiasedTime
{
    private static UnbiasedTime _instance;

    public static UnbiasedTime Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new UnbiasedTime();
            }
            return _instance;
        }
    }

    /// <summary>The device clock's local time.</summary>
    public DateTime Now()
    {
        return DateTime.Now;
    }
}
