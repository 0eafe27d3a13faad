using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using GoogleMobileAds.Api;
using GoogleMobileAds.Common;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test starts from a clean state: its own PlayerPrefs file, the previous scene unloaded, no handler left on
/// EventManager, the service stand-ins and the game's own statics reset, and a fixed random seed.
/// </summary>
public abstract class GameTest : IDisposable
{
    private readonly string _prefs = Path.Combine(Path.GetTempPath(), "fireworks-test-" + Guid.NewGuid().ToString("N"));
    protected readonly StringWriter Output = new StringWriter();

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("FIREWORKS_PREFS", _prefs);
        UnityEngine.Random.InitState(7);
        SceneBuilder.Register();
        NewProcess();
    }

    /// <summary>What a new start of the app finds: no scene, no handler, the game's and the stand-ins' statics fresh.</summary>
    private static void NewProcess()
    {
        EngineHost.Reset();
        foreach (var property in typeof(EventManager).GetProperties(BindingFlags.Static | BindingFlags.Public))
        {
            property.SetValue(null, Activator.CreateInstance(property.PropertyType));
        }
        SetStatic(typeof(IAPController), "_StoreController", null);
        SetStatic(typeof(IAPController), "_StoreExtensionProvider", null);
        SetStatic(typeof(BonusCrateController), "_lastBoosterKind", null);
        RewardBasedVideoAd.ResetForTests();
        BannerClient.ResetForTests();
        PlayGamesPlatform.ResetForTests();
        UnityPurchasing.PayForTests(false);
    }

    /// <summary>The app started again: a new process loads the game scene, and the saved values stay.</summary>
    protected static void Restart()
    {
        NoExceptions();
        NewProcess();
        EngineHost.LoadScene(SceneBuilder.GameSceneName);
        EngineHost.Run(0.1f);
    }

    public void Dispose()
    {
        EngineHost.Reset();
        File.Delete(_prefs);
    }

    private static void SetStatic(Type type, string field, object value)
    {
        type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, value);
    }

    /// <summary>Saved values as a returning player would have them, written before the game starts.</summary>
    protected static void Saved(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
        PlayerPrefs.Save();
    }

    /// <summary>Loads the game scene the way the loader does and lets it reach the start menu.</summary>
    protected void StartGame(bool tutorialsDone = true)
    {
        if (tutorialsDone)
        {
            Saved(Constants.PlayerPrefTutorialFirstRocket, 1);
            Saved(Constants.PlayerPrefTutorialMultiplierAndScore, 1);
            Saved(Constants.PlayerPrefTutorialRocketSplitter, 1);
        }
        EngineHost.LoadScene(SceneBuilder.GameSceneName);
        EngineHost.Run(0.1f);
    }

    /// <summary>A player's command, as the example takes it.</summary>
    protected void Do(string line)
    {
        Commands.Execute(line, Output);
    }

    protected static GameObject Find(string name)
    {
        return EngineHost.SceneObjects.First(cur => cur.name == name);
    }

    protected static string TextOf(string name)
    {
        return Find(name).GetComponent<Text>().text;
    }

    /// <summary>Active scene objects' components of that type.</summary>
    protected static T[] Live<T>() where T : Component
    {
        return EngineHost.SceneObjects.Where(cur => cur.activeInHierarchy).Select(cur => cur.GetComponent<T>()).Where(cur => cur != null).ToArray();
    }

    protected static RocketController[] Rockets()
    {
        return Live<RocketController>();
    }

    /// <summary>Runs frames until the condition holds, for at most that many seconds; says whether it holds.</summary>
    protected static bool RunUntil(Func<bool> done, float seconds)
    {
        for (var i = 0; i < seconds * 60 && !done(); i++)
        {
            EngineHost.Frame();
        }
        return done();
    }

    /// <summary>A tap where a world point shows on screen.</summary>
    protected void TapAt(Vector3 world)
    {
        var point = Camera.main.WorldToScreenPoint(world);
        Do(string.Format(CultureInfo.InvariantCulture, "tap {0} {1}", point.x, point.y));
    }

    protected static void NoExceptions()
    {
        Assert.Empty(EngineHost.Exceptions);
    }
}
