/*
 * Checks game rules that hide in private members or span several runs. These are booster lists and
 * texts, balloon booster choice, rocket patterns and kinds, gift timing, tutorials, the object
 * pool and achievements. Private members of Booster and GameLevel are reached by reflection, so
 * renaming them breaks these tests and not the build. Game events are raised straight through
 * EventManager with the arguments the game uses. Achievement state is read back from
 * PlayGamesPlatform.Instance by Unlocked and Steps. Preferences such as the signed-in flag are
 * saved before StartGame, because the game reads them as it starts.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using GooglePlayGames;
using UnityEngine;
using Xunit;

public class GameRuleTests : GameTest
{
    /// <summary>
    /// Prefix put before every achievement name that Unlocked and Steps look up.
    /// </summary>
    private const string Ach = "YOUR_ACHIEVEMENT_ID_";
    /// <summary>
    /// Flags for the private instance members of GameLevel that are invoked or set below.
    /// </summary>
    private const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

    /// <summary>
    /// One balloon shared by all the Pop calls of a test. xUnit makes a new class instance per
    /// test, so each test starts with none.
    /// </summary>
    private BonusCrateController _balloon;

    [Fact]
    public void EveryBoosterKindHasOneClassItsOwnBoosterTypeAndText()
    {
        // The expected name for each kind. A kind missing here makes the lookup below throw, so a
        // new BoosterKind needs an entry.
        var texts = new Dictionary<BoosterKind, string>
        {
            { BoosterKind.SlowTime, "Slower" }, { BoosterKind.FastTime, "Faster" }, { BoosterKind.Swipe, "Swipe" },
            { BoosterKind.BigTouch, "Large Finger" }, { BoosterKind.ExplodeAll, "Final Explosion" },
            { BoosterKind.Invincibility, "Invincibility" }, { BoosterKind.DoublePoints, "Double Points" },
            { BoosterKind.Cloaking, "Cloaking" }, { BoosterKind.DoubleRocketCount, "Rocket Barrage" },
            { BoosterKind.CrazyRockets, "Crazy Rockets" }, { BoosterKind.Laser, "Laser" },
        };
        var getType = typeof(Booster).GetMethod("GetBoosterType", BindingFlags.Static | BindingFlags.NonPublic);
        foreach (BoosterKind kind in Enum.GetValues(typeof(BoosterKind)))
        {
            // Exactly one list must hold the kind: none would mean it is never offered, and two
            // would give it two classes.
            var lists = new[] { Booster.GoodBoosters, Booster.BadBoosters, Booster.InstantBoosters };
            Assert.Equal(1, lists.Sum(cur => cur.Count(k => k == kind)));
            // GetBoosterType is static, so it is invoked with a null target.
            var type = (Type)getType.Invoke(null, new object[] { kind });
            // Read Kind without running the constructor, which would start the booster.
            Assert.Equal(kind, ((Booster)RuntimeHelpers.GetUninitializedObject(type)).Kind);
            Assert.Equal(texts[kind], Booster.GetBoosterText(kind));
        }
    }

    [Fact]
    public void BalloonBoosterNeverRepeatsAndLeavesOutDisabledKindsAndClasses()
    {
        StartGame();
        var kinds = new List<BoosterKind>();
        EventManager.BonusBalloonLaunched.AttachHandler((s, e) => kinds.Add(e.BoosterKind));

        // A splitter's balloon may give any class; Laser and the only instant kind are disabled here.
        Difficulty.Current.DisabledBoosters.AddRange(new[] { BoosterKind.Laser, BoosterKind.ExplodeAll });
        // One frame after each Instantiate lets the balloon report its kind before the next one is
        // made, which gives the 60 reports expected.
        for (var i = 0; i < 60; i++)
        {
            UnityEngine.Object.Instantiate(GameLevel.Instance.BonusBalloonPrefab, Vector3.zero, Quaternion.identity);
            EngineHost.Frame();
        }
        Assert.Equal(60, kinds.Count);
        AssertNoRepeats(kinds);
        // Eleven kinds less the two disabled leave nine, and 60 picks must reach all nine.
        Assert.Equal(9, kinds.Distinct().Count());
        Assert.DoesNotContain(BoosterKind.Laser, kinds);
        Assert.DoesNotContain(BoosterKind.ExplodeAll, kinds);

        // Rising balloons (Medium and up) give bad boosters only.
        kinds.Clear();
        foreach (var difficulty in GameManager.Instance.Difficulties)
        {
            // Delays of 0.1 to 0.2 s let many rising balloons fit into the 2 s run below, on any
            // difficulty.
            difficulty.RisingBalloonDelayMin = 0.1f;
            difficulty.RisingBalloonDelayMax = 0.2f;
        }
        // Only Hard loses Cloaking, which shows that the running difficulty's list is the one
        // used.
        GameManager.Instance.Difficulties.First(cur => cur.DifficultyKind == DifficultyKind.Hard).DisabledBoosters.Add(BoosterKind.Cloaking);
        Do("press UI Play Hard");
        EngineHost.Run(2f);
        Assert.True(kinds.Count >= 8, "rising balloons: " + kinds.Count);
        AssertNoRepeats(kinds);
        Assert.All(kinds, cur => Assert.True(Booster.IsBadBooster(cur), cur + " is not bad"));
        Assert.DoesNotContain(BoosterKind.Cloaking, kinds);
        NoExceptions();
    }

    [Fact]
    public void RocketPatternNeverRunsThreeTimesInARow()
    {
        StartGame();
        var difficulty = Difficulty.Current;
        // With one pattern there is nothing to alternate with.
        difficulty.IsRocketFanEnabled = true;
        Assert.All(Patterns(10), cur => Assert.Equal("SpawnRocketFanRoutine", cur));
        // With three patterns enabled, all three must appear and none may run three times. Turning
        // one pattern off must leave the same rule for the other two.
        difficulty.IsRocketBarrageEnabled = true;
        difficulty.IsDoubleRocketFanEnabled = true;
        AssertPatterns("SpawnRocketBarrageRoutine", "SpawnRocketFanRoutine", "SpawnDoubleRocketFanRoutine");
        difficulty.IsDoubleRocketFanEnabled = false;
        AssertPatterns("SpawnRocketBarrageRoutine", "SpawnRocketFanRoutine");
    }

    [Fact]
    public void RocketKindPrefersCrazyThenSpecialAndSplitterBeforeCoin()
    {
        StartGame();
        // The flags are crazy, special, splitter and coin. A due splitter wins over a due coin
        // drop, and special or crazy adds its prefix and its path. Crazy wins over special, and
        // with nothing special due the path is Standard.
        Assert.Equal("None Standard", NextRocket(false, false, false, false));
        Assert.Equal("CoinDrop Standard", NextRocket(false, false, false, true));
        Assert.Equal("Splitter Standard", NextRocket(false, false, true, true));
        Assert.Equal("Special Special", NextRocket(false, true, false, false));
        Assert.Equal("SpecialCoinDrop Special", NextRocket(false, true, false, true));
        Assert.Equal("SpecialSplitter Special", NextRocket(false, true, true, true));
        Assert.Equal("Crazy Crazy", NextRocket(true, true, false, false));
        Assert.Equal("CrazyCoinDrop Crazy", NextRocket(true, false, false, true));
        Assert.Equal("CrazySplitter Crazy", NextRocket(true, true, true, true));

        // The Crazy Rockets booster turns a due special rocket crazy, and only that one.
        Pop(BoosterKind.CrazyRockets);
        Assert.Equal("Crazy Crazy", NextRocket(false, true, false, false));
        Assert.Equal("CrazySplitter Crazy", NextRocket(false, true, true, false));
        // A rocket with no special due keeps the standard kind and path even while the booster is
        // active.
        Assert.Equal("CoinDrop Standard", NextRocket(false, false, false, true));
        NoExceptions();
    }

    [Fact]
    public void ACoinDropDueWithASplitterGoesToTheNextRocket()
    {
        StartGame();
        Do("click PlayButton");
        // Equal minimum and maximum delays give one rocket a second, so each 2 s wait below covers
        // one spawn.
        Difficulty.Current.MinRocketDelayInSeconds = Difficulty.Current.MaxRocketDelayInSeconds = 1f;
        // Splitter and coin drop are both due. The first rocket must take the splitter, and the
        // second must carry the held-back coin drop.
        SetCountDowns(false, false, true, true);
        Assert.True(RunUntil(() => Rockets().Length == 1, 2f));
        var first = Rockets()[0];
        Assert.Equal(RocketKind.Splitter, first.RocketKind);
        // The count can reach two only if the first rocket is still flying.
        Assert.True(RunUntil(() => Rockets().Length == 2, 2f));
        Assert.Equal(RocketKind.CoinDrop, Rockets().Single(cur => cur != first).RocketKind);
        NoExceptions();
    }

    [Fact]
    public void GiftBoxShowsTheWaitFromTheTableAndOpeningMovesTheTableUpToItsLastEntry()
    {
        StartGame();
        // Each case writes when the last gift was taken and the table entry, then reads the box;
        // at 10 minutes with entry 1 the wait is already over.
        Assert.Equal("Next Gift in 2h", GiftBoxText(30.5, 5));
        Assert.False(Find("GiftBoxButton").activeSelf);
        Assert.Equal("Next Gift in 45m", GiftBoxText(14.5, 4));
        Assert.Equal("Free Gift", GiftBoxText(10, 1));
        Assert.True(Find("GiftBoxButton").activeSelf);

        // Opens a gift that is due from the second-to-last entry.
        GiftBoxText(600, Constants.GiftTimeTable.Length - 2);
        OpenGift();
        Assert.Equal(Constants.GiftTimeTable.Length - 1, PlayerPrefs.GetInt(Constants.PlayerPrefGiftTableNumber));
        var saved = DateTime.Parse(PlayerPrefs.GetString(Constants.PlayerPrefGiftTime));
        // Opening saves the current time. The minute of slack allows for a slow run and for
        // ToString dropping fractions of a second.
        Assert.True(DateTime.Now - saved < TimeSpan.FromMinutes(1));
        // The box now counts from the saved time at the last entry.
        Assert.Equal("Next Gift in 5h", ReopenGiftBox());

        // At the last entry the table stays put.
        PlayerPrefs.SetString(Constants.PlayerPrefGiftTime, DateTime.Now.AddDays(-1).ToString());
        OpenGift();
        Assert.Equal(Constants.GiftTimeTable.Length - 1, PlayerPrefs.GetInt(Constants.PlayerPrefGiftTableNumber));
        Assert.Equal("Next Gift in 5h", ReopenGiftBox());
        NoExceptions();
    }

    [Fact]
    public void TutorialRunsOnceAndItsSavedFlagKeepsItOffAfterARestart()
    {
        // The splitter tutorial is marked done before start, so it stays out of this test.
        Saved(Constants.PlayerPrefTutorialRocketSplitter, 1);
        StartGame(false);
        Do("press UI Play");
        Assert.True(TutorialManager.Instance.IsActive<FirstRocketTutorial>());
        // The first-rocket tutorial's rocket does not count in ActiveRockets, so the rocket is
        // found among the scene objects instead.
        EngineHost.Run(3f);
        Assert.Empty(GameLevel.Instance.ActiveRockets);
        // Taps the first active rocket at its screen point, up to ten times, until the saved flag
        // becomes 1. The invariant culture keeps '.' as the decimal sign in the command.
        for (var i = 0; i < 10 && PlayerPrefs.GetInt(Constants.PlayerPrefTutorialFirstRocket) == 0; i++)
        {
            var rocket = EngineHost.SceneObjects.First(cur => cur.activeInHierarchy && cur.GetComponent<RocketController>() != null);
            var point = Camera.main.WorldToScreenPoint(rocket.transform.position);
            Do(string.Format(CultureInfo.InvariantCulture, "tap {0} {1}", point.x, point.y));
        }
        Assert.False(TutorialManager.Instance.IsActive<FirstRocketTutorial>());
        // The flag must reach the preferences file named by FIREWORKS_PREFS, written as the name,
        // a tab and the value.
        Assert.Contains("TutorialFirstRocket\t1", File.ReadAllText(Environment.GetEnvironmentVariable("FIREWORKS_PREFS")));

        Restart();
        // The multiplier tutorial never ended, so it is waiting again; the first-rocket one is not.
        Assert.True(TutorialManager.Instance.IsActive<MultiplierTutorial>());
        Do("press UI Play");
        Assert.False(TutorialManager.Instance.IsActive<FirstRocketTutorial>());
        // After the restart, normal spawning must produce a level rocket within 180 frames.
        for (var i = 0; i < 180 && !GameLevel.Instance.ActiveRockets.Any(); i++)
        {
            EngineHost.Frame();
        }
        Assert.NotEmpty(GameLevel.Instance.ActiveRockets);
        NoExceptions();
    }

    [Fact]
    public void ObjectPoolReusesFreeObjectsGrowsOnlyWhenAllowedAndDropsDestroyedOnes()
    {
        var prefab = new GameObject("Pooled");
        EngineHost.MakePrefab(prefab);
        // GetPooledObject hands out an inactive object without activating it, so the test
        // activates each object to mark it as taken.
        var pool = new ObjectPool { Name = "Test", PoolSize = 2, PooledObject = prefab };
        pool.Init();
        var first = pool.GetPooledObject();
        first.SetActive(true);
        var second = pool.GetPooledObject();
        Assert.NotSame(first, second);
        second.SetActive(true);
        // Both objects are active and CanGrow is false, so nothing is free and the result is null.
        Assert.Null(pool.GetPooledObject());

        first.transform.SetParent(new GameObject("Path").transform);
        first.transform.position = new Vector3(1, 2, 3);
        // Returning an object unparents it and resets its position, so it comes back as a fresh,
        // free object.
        ObjectPoolManager.ReturnToPool(first);
        Assert.Null(first.transform.parent);
        Assert.Equal(Vector3.zero, first.transform.position);
        Assert.Same(first, pool.GetPooledObject());

        first.SetActive(true);
        pool.CanGrow = true;
        // With every object active and growth allowed, a new inactive object is added, which makes
        // three.
        var grown = pool.GetPooledObject();
        Assert.False(grown.activeSelf);
        Assert.Equal(3, pool.Pool.Count);

        // Destroy takes effect at the end of the frame. After that frame the pool drops second,
        // which leaves first (active) and grown (free), so grown is handed out and the count is
        // two.
        UnityEngine.Object.Destroy(second);
        EngineHost.Frame();
        Assert.Same(grown, pool.GetPooledObject());
        Assert.Equal(2, pool.Pool.Count);
    }

    [Fact]
    public void HitAndRunAchievementsCountByTheirRules()
    {
        StartSignedIn();

        // Top scorer: 50 hits at or above the low explosion area in a row; a player's hit below resets.
        Do("press UI Play");
        // A player's hit at 0 resets the streak after 49. A hit at 0 that was not by the player
        // leaves the second 49 standing, so the next high hit makes 50.
        Hits(49, 5f);
        Hit(0f);
        Hits(49, 5f);
        Hit(0f, false);
        EngineHost.Frame();
        Assert.False(Unlocked("TOP_SCORER"));
        Hit(5f);
        GameOver();
        Assert.True(Unlocked("TOP_SCORER"));

        // Consistent scorer: three runs of 1000 or more in a row (the run above made more; 34 high hits make
        // exactly 1000, 33 make 970).
        Run(34);
        // The first run and the run of 34 make two in a row, and 33 breaks the chain. Three more
        // runs of 34 are then needed, and only the third unlocks. The counts fit the split-part
        // scoring: the first high hit gives 10 at x1 and each later one 10 at x3, so 10 + 33 × 30
        // = 1000.
        Run(33);
        Run(34);
        Run(34);
        Assert.False(Unlocked("CONSISTENT_SCORER"));
        Run(34);
        Assert.True(Unlocked("CONSISTENT_SCORER"));

        // Room for improvement: ten runs under 100, not necessarily in a row (3 hits make 70, 4 make 100).
        for (var i = 0; i < 10; i++)
        {
            // The fifth run (i == 4) makes exactly 100, which is not under 100. The loop therefore
            // gives nine qualifying runs, and the run after it is the tenth.
            Run(i == 4 ? 4 : 3);
        }
        Assert.False(Unlocked("ROOM_FOR_IMPROVEMENT"));
        Run(3);
        Assert.True(Unlocked("ROOM_FOR_IMPROVEMENT"));
        NoExceptions();
    }

    [Fact]
    public void BalloonBoosterAndPurchaseAchievementsCountByTheirRules()
    {
        StartSignedIn();
        Do("press UI Play");
        var bad = Booster.BadBoosters;

        // Developing habits: ten player-popped balloons of one class in a row.
        for (var i = 0; i < 9; i++)
        {
            // Nine bad pops, then BigTouch, from another class, breaks the streak.
            Pop(bad[i % bad.Length]);
        }
        Pop(BoosterKind.BigTouch);
        for (var i = 0; i < 9; i++)
        {
            Pop(bad[i % bad.Length]);
        }
        // A pop not made by the player is ignored, so the streak stays at nine and FastTime makes
        // ten. Frames run before each check so that the reports can go through.
        Pop(BoosterKind.BigTouch, false);
        EngineHost.Frame();
        Assert.False(Unlocked("DEVELOPING_HABITS"));
        Pop(BoosterKind.FastTime);
        EngineHost.Frame();
        Assert.True(Unlocked("DEVELOPING_HABITS"));

        // Ninety-nine balloons: a run's player pops go as one increment at game over.
        Assert.Equal(0, Steps("NINETY_NINE_BALLOONS"));
        GameOver();
        // Player pops so far are 9 + 1 + 9 + 1 = 20; the BigTouch not popped by the player is left
        // out.
        Assert.Equal(20, Steps("NINETY_NINE_BALLOONS"));
        Do("press UI Play");
        Pop(BoosterKind.Laser);
        GameOver();
        Assert.Equal(21, Steps("NINETY_NINE_BALLOONS"));

        // Loyal customer: a step whenever the number of available items reaches a multiple of ten.
        var items = IAPController.Instance.StoreItems;
        // Pads the store to at least 11 items, each with its own ID and name, so that the tenth
        // and eleventh unlocks can be tested.
        for (var i = items.Count; i < 11; i++)
        {
            var item = ScriptableObject.CreateInstance<FireworksStoreItem>();
            item.GeneralID = item.DefaultName = "extra" + i;
            items.Add(item);
        }
        // Nine unlocks reach no multiple of ten. The tenth gives a step and the eleventh none.
        foreach (var item in items.Take(9).ToList())
        {
            IAPController.Instance.UnlockLocal(item);
        }
        EngineHost.Frame();
        Assert.Equal(0, Steps("LOYAL_CUSTOMER"));
        IAPController.Instance.UnlockLocal(items[9]);
        EngineHost.Frame();
        Assert.Equal(1, Steps("LOYAL_CUSTOMER"));
        IAPController.Instance.UnlockLocal(items[10]);
        EngineHost.Frame();
        Assert.Equal(1, Steps("LOYAL_CUSTOMER"));

        // Booster maniac: every kind once, across sessions, with progress kept in PlayerPrefs.
        var progress = PlayerPrefs.GetString(Constants.PlayerPrefBoosterManiacAchievementProgress);
        // Every kind popped so far is in the saved progress, and the Restart below checks that
        // this progress carries into a new session.
        Assert.All(bad.Concat(new[] { BoosterKind.BigTouch, BoosterKind.Laser }), cur => Assert.Contains(cur.ToString(), progress));
        Assert.False(Unlocked("BOOSTER_MANIAC"));
        Restart();
        Do("press UI Play");
        Pop(BoosterKind.DoublePoints);
        Pop(BoosterKind.Invincibility);
        Pop(BoosterKind.SlowTime);
        Pop(BoosterKind.Swipe);
        EngineHost.Frame();
        Assert.False(Unlocked("BOOSTER_MANIAC"));
        // ExplodeAll completes the set. Completion also deletes the progress key.
        Pop(BoosterKind.ExplodeAll);
        EngineHost.Frame();
        Assert.True(Unlocked("BOOSTER_MANIAC"));
        Assert.False(PlayerPrefs.HasKey(Constants.PlayerPrefBoosterManiacAchievementProgress));
        NoExceptions();
    }

    [Fact]
    public void AchievementCompletedOnlineGetsNoMoreEvents()
    {
        // Booster maniac was completed on another device: the service holds it when the game loads achievements.
        Saved("IsAuthenticated", 1);
        // The callback reports 100 once sign-in succeeds, so the achievement is already complete
        // when StartGame loads it.
        PlayGamesPlatform.Activate().localUser.Authenticate(ok => PlayGamesPlatform.Instance.ReportProgress(Ach + "BOOSTER_MANIAC", 100, null));
        StartGame();
        Do("press UI Play");
        Pop(BoosterKind.Laser);
        GameOver();
        // Had the event reached it, booster maniac would have saved progress; a locked achievement still counts.
        Assert.False(PlayerPrefs.HasKey(Constants.PlayerPrefBoosterManiacAchievementProgress));
        Assert.Equal(1, Steps("NINETY_NINE_BALLOONS"));
        NoExceptions();
    }

    private static void AssertNoRepeats(List<BoosterKind> kinds)
    {
        for (var i = 1; i < kinds.Count; i++)
        {
            Assert.NotEqual(kinds[i - 1], kinds[i]);
        }
    }

    private static List<string> Patterns(int count)
    {
        // Each call is one pick, given as the name of the spawn routine.
        var method = typeof(GameLevel).GetMethod("GetRocketPattern", Private);
        return Enumerable.Range(0, count).Select(cur => (string)method.Invoke(GameLevel.Instance, null)).ToList();
    }

    private static void AssertPatterns(params string[] enabled)
    {
        // The picks must use exactly the enabled patterns, none missing and none extra, and no
        // pick may match both of the two before it.
        var picks = Patterns(300);
        Assert.Equal(enabled.OrderBy(cur => cur), picks.Distinct().OrderBy(cur => cur));
        for (var i = 2; i < picks.Count; i++)
        {
            Assert.False(picks[i] == picks[i - 1] && picks[i] == picks[i - 2], "three in a row at " + i);
        }
    }

    /// <summary>Sets which countdowns are ready, spawns a rocket and gives its kind and path kind.</summary>
    private static string NextRocket(bool crazy, bool special, bool splitter, bool coin)
    {
        SetCountDowns(crazy, special, splitter, coin);
        // Calls InitRocket directly, so no spawn timer is involved. The text before "Path" in the
        // path's name gives the path kind, and a name without "Path" makes Substring throw.
        var rocket = (RocketController)typeof(GameLevel).GetMethod("InitRocket", Private).Invoke(GameLevel.Instance, null);
        return rocket.RocketKind + " " + rocket.ParentPath.name.Substring(0, rocket.ParentPath.name.IndexOf("Path"));
    }

    /// <summary>Gives the level countdowns of 9 that are ready (at zero) or not.</summary>
    private static void SetCountDowns(bool crazy, bool special, bool splitter, bool coin)
    {
        var ready = new[] { crazy, special, splitter, coin };
        var fields = new[] { "_crazyRocketCountDown", "_specialRocketCountDown", "_splitterRocketCountDown", "_coinCountDown" };
        for (var i = 0; i < fields.Length; i++)
        {
            // Each field gets a new countdown of 9, updated by -9 when ready and by 0 otherwise.
            // It replaces the level's private field, so earlier state plays no part.
            var countDown = new CountDown(9);
            countDown.UpdateCount(ready[i] ? -9 : 0);
            typeof(GameLevel).GetField(fields[i], Private).SetValue(GameLevel.Instance, countDown);
        }
    }

    private static string GiftBoxText(double minutesAgo, int tableNumber)
    {
        PlayerPrefs.SetString(Constants.PlayerPrefGiftTime, DateTime.Now.AddMinutes(-minutesAgo).ToString());
        PlayerPrefs.SetInt(Constants.PlayerPrefGiftTableNumber, tableNumber);
        return ReopenGiftBox();
    }

    /// <summary>Shows the start menu's gift box again, as coming back to the menu does.</summary>
    private static string ReopenGiftBox()
    {
        var box = Find("GiftBox");
        // Turning the box off and on runs its enable handling again, which recomputes the text
        // from the saved preferences.
        box.SetActive(false);
        box.SetActive(true);
        return TextOf("GiftBoxText");
    }

    private void OpenGift()
    {
        Do("press UI ShowBonus");
        Do("click OpenBallButton");
        // Waits up to 120 frames for the coin screen before leaving it.
        for (var i = 0; i < 120 && !Find("BonusCoinUI").activeSelf; i++)
        {
            EngineHost.Frame();
        }
        Do("click BonusBackButton");
    }

    private void StartSignedIn()
    {
        // Saving the flag before StartGame makes the game sign in as it starts; the assert
        // confirms that it did.
        Saved("IsAuthenticated", 1);
        StartGame();
        Assert.True(Social.localUser.authenticated);
    }

    /// <summary>A rocket burst at height y, raised as RocketController.Explode raises it.</summary>
    private static void Hit(float y, bool byPlayer = true)
    {
        // The pooled rocket serves only as the sender and Rocket of the event. It is never
        // activated, so the same free object can serve every hit.
        var rocket = ObjectPoolManager.GetPool("Rocket").GetPooledObject().GetComponent<RocketController>();
        EventManager.RocketDestroyed.Raise(rocket, new RocketDestroyedEventArgs
        {
            Rocket = rocket, Position = new Vector3(0, y), DestroyedByPlayer = byPlayer,
        });
    }

    private static void Hits(int count, float y)
    {
        for (var i = 0; i < count; i++)
        {
            Hit(y);
        }
    }

    /// <summary>One run: play, that many high hits, game over.</summary>
    private void Run(int highHits)
    {
        Do("press UI Play");
        Hits(highHits, 5f);
        GameOver();
    }

    private static void GameOver()
    {
        // Sets the state directly, then runs one frame so that handlers working per frame can
        // react before achievements are read.
        GameManager.Instance.SetGameState(GameState.GameOver);
        EngineHost.Frame();
    }

    /// <summary>A balloon of that kind destroyed, raised as BonusCrateController raises it.</summary>
    private void Pop(BoosterKind kind, bool byPlayer = true)
    {
        // Made on first use and reused as the sender for every later pop in the test.
        if (_balloon == null)
        {
            _balloon = UnityEngine.Object.Instantiate(GameLevel.Instance.BonusBalloonPrefab, Vector3.zero, Quaternion.identity)
                .GetComponent<BonusCrateController>();
        }
        EventManager.BonusBalloonDestroyed.Raise(_balloon, new BonusBalloonDestroyedEventArgs { BoosterKind = kind, ByPlayer = byPlayer });
    }

    private static bool Unlocked(string name)
    {
        var record = PlayGamesPlatform.Instance.GetAchievement(Ach + name);
        // No record means the achievement was never reported, so it counts as locked.
        return record != null && record.completed;
    }

    private static int Steps(string name)
    {
        var record = (PlayGamesAchievement)PlayGamesPlatform.Instance.GetAchievement(Ach + name);
        // Reads the steps of the incremental record, or 0 when no record exists.
        return record == null ? 0 : record.currentSteps;
    }
}
