 /*
  * Shared settings: PlayerPrefs key strings, a number table, color palettes for explosions and
  * bonus balloons, and a helper that picks a random explosion color.
  */
 using System.Collections.Generic;
using UnityEngine;

public static class Constants
{
    /// <summary>
    /// The string values, not the constant names, are the keys on disk, so changing a value leaves
    /// data saved under the old key unread.
    /// </summary>
    public const string PlayerPrefIsNotFirstGameStart = "FirstGameStart";
    public const string PlayerPrefIsGooglePlayAuthenticated = "IsAuthenticated";
    public const string PlayerPrefHighScore = "HighScore";
    public const string PlayerPrefCoins = "Coins";
    public const string PlayerPrefMusic = "Music";
    public const string PlayerPrefGiftTime = "GiftTime";
    public const string PlayerPrefGiftTableNumber = "GiftTableNumber";
    public const string PlayerPrefActiveFireworksType = "ActiveFireworksType";
    public const string PlayerPrefUnlockedFireworksItems = "UnlockedFireworksItems";

    /// <summary>
    /// Holds the bar-separated booster names written by BoosterManiacAchievement.
    /// </summary>
    public const string PlayerPrefBoosterManiacAchievementProgress = "BoosterManiacAchievementProgress";

    public const string PlayerPrefTutorialRocketSplitter = "TutorialRocketSplitter";
    public const string PlayerPrefTutorialMultiplierAndScore = "TutorialMultiplierAndScore";
    public const string PlayerPrefTutorialFirstRocket = "TutorialFirstRocket";

    /// <summary>
    /// Seven entries in ascending order, the first being 0.
    /// </summary>
    public static readonly int[] GiftTimeTable = {0, 3, 6, 30, 60, 180, 360};

    /// <summary>
    /// Color32 takes red, green, blue and alpha bytes from 0 to 255; every entry here is fully
    /// opaque.
    /// </summary>
    public static readonly List<Color32> ExplosionColors = new List<Color32>
    {
        new Color32(255, 53, 73, 255),
        new Color32(96, 255, 53, 255),
        new Color32(53, 71, 255, 255),
        new Color32(127, 53, 255, 255),
        new Color32(255, 53, 249, 255),
        new Color32(255, 166, 53, 255),
        new Color32(255, 91, 53, 255)
    };

    /// <summary>
    /// Five ribbon and ball color pairs.
    /// </summary>
    public static readonly List<BonusBallColor> BonusBallColors = new List<BonusBallColor>
    {
        new BonusBallColor
        {
            ribbon = new Color32(255, 255, 0, 255),
            ball = new Color32(0, 255, 0, 255)
        },

        new BonusBallColor
        {
            ribbon = new Color32(255, 58, 0, 255),
            ball = new Color32(135, 0, 255, 255)
        },

        new BonusBallColor
        {
            ribbon = new Color32(72, 255, 0, 255),
            ball = new Color32(255, 0, 0, 255)
        },

        new BonusBallColor
        {
            ribbon = new Color32(255, 142, 0, 255),
            ball = new Color32(255, 255, 255, 255)
        },

        new BonusBallColor
        {
            ribbon = new Color32(53, 83, 133, 255),
            ball = new Color32(255, 95, 224, 255)
        },
    };

    /// <summary>
    /// A separate pair kept outside the BonusBallColors list.
    /// </summary>
    public static readonly BonusBallColor PrizeBallColor = new BonusBallColor
    {
        ribbon = new Color32(76, 2, 154, 255),
        ball = new Color32(255, 248, 0, 255)
    };

    public static Color32 GetRandomExplosionColor()
    {
        // Random.Range with int arguments excludes the upper bound, so with seven colors the index
        // runs from 0 to 6.
        return ExplosionColors[Random.Range(0, ExplosionColors.Count)];
    }
}
