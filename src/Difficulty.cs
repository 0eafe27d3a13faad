/*
 * Serializable set of tuning values for one difficulty level. Difficulty.Current returns the
 * instance the GameManager currently holds. Rocket spawning, balloon delays, coin drops and
 * booster filtering read their limits from it. Paired Min/Max fields give ranges for random
 * choices.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Difficulty {
    public static Difficulty Current {
        get {
            return GameManager.Instance.CurrentDifficulty;
        }
    }

    /// <summary>
    /// Bonus balloons remove these kinds from their candidates before picking one.
    /// </summary>
    public List<BoosterKind> DisabledBoosters;

    public DifficultyKind DifficultyKind;
    public int StartScore;
    public int MaxActiveRocketCount;

    // Barrage & Fan
    public int RocketBarrageSize;
    public int RocketFanSize;
    public bool IsRocketFanEnabled;
    public bool IsDoubleRocketFanEnabled;
    public bool IsRocketBarrageEnabled;
    public float RocketFanSpeed = 1f;
    public float RocketBarrageSpeed = 1.0f;

    public bool IsCrazyRocketsEnabled;

    public int RocketPatternOffsetScore;

    // Special Rockets
    public int CrazyRocketRangeMin;
    public int CrazyRocketRangeMax;
    public int SpecialRocketRangeMin;
    public int SpecialRocketRangeMax;
    public int SplitterRocketRangeMin;
    public int SplitterRocketRangeMax;

    // Delays  
    public float RisingBalloonDelayMin;
    public float RisingBalloonDelayMax;
    public float MinRocketDelayInSeconds;
    public float MaxRocketDelayInSeconds;
    public float MaxRocketPathDurationOffset;

    public int CoinDropsRangeMin;
    public int CoinDropsRangeMax;

    public float RocketHitPrecision;

    public int QuickStartProbability;

}
