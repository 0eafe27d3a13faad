/*
 * Drives the whole game through its scene: each test seeds saved preferences, starts the game,
 * steps frames through the engine host and checks managers, scene objects, UI texts and the saved
 * preferences file. Most waiting goes through PlayUntil. It advances frames at a nominal 60 per
 * second and taps the highest rocket above a height, so the run survives while the test waits for
 * its condition. Pick switches a booster on by raising the balloon-destroyed event directly,
 * without waiting for a real balloon. BurstASplitter holds the set-up shared by the two splitter
 * tests, and most tests finish by calling NoExceptions.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using GoogleMobileAds.Common;
using GooglePlayGames;
using UnityEngine;
using Xunit;

public class PlayTests : GameTest
{
    /// <summary>
    /// Leaderboard id queried after game over; the best score is read back under this key.
    /// </summary>
    private const string Board = "YOUR_LEADERBOARD_ID";

    [Fact]
    public void StartReadsBackWhatWasSavedAndBringsUpTheServices()
    {
        // These values are in place before StartGame, so the start reads them as saved state: a
        // high score of 42 and sound off.
        Saved(Constants.PlayerPrefHighScore, 42);
        Saved(Constants.PlayerPrefMusic, (int)MusicMode.NoSound);
        Saved(Constants.PlayerPrefTutorialFirstRocket, 1);
        Saved(Constants.PlayerPrefTutorialRocketSplitter, 1);
        PlayerPrefs.SetString(Constants.PlayerPrefUnlockedFireworksItems, "fireworks_willow");
        PlayerPrefs.SetString(Constants.PlayerPrefActiveFireworksType, "fireworks_willow");
        PlayerPrefs.Save();
        StartGame(false);
        // A tenth of a second of frames lets the store and sign-in answer before anything is
        // checked.
        EngineHost.Run(0.1f);

        Assert.Equal(42, ScoreManager.Instance.HighScore);
        Assert.Equal(MusicMode.NoSound, SoundManager.Instance.Mode);
        Assert.Equal("MusicOff", Find("MusicButton").GetComponent<UnityEngine.UI.Image>().sprite.name);
        // Only the multiplier tutorial was not saved as done.
        Assert.True(TutorialManager.Instance.IsActive<MultiplierTutorial>());
        Assert.Equal("fireworks_willow", GameLevel.Instance.ActiveFireworksType.GeneralID);
        // Every store item must have been found and be purchasable, and the first one must carry
        // its localized price.
        Assert.All(IAPController.Instance.StoreItems, cur => Assert.True(cur.FoundInStore && cur.IsAvailableToPurchase));
        Assert.Equal("$0.99", IAPController.Instance.StoreItems[0].LocalizedPriceString);
        Assert.True(Find("AdRewardBox").activeSelf);
        // The very first start asks for sign-in.
        Assert.True(Social.localUser.authenticated);
        Assert.True(Find("PlayGamesConnected").activeSelf);
        Assert.False(Find("PlayGamesNotConnected").activeSelf);

        // The first-rocket tutorial was saved as done, so starting a run must not bring it up.
        Do("click PlayButton");
        Assert.False(TutorialManager.Instance.IsActive<FirstRocketTutorial>());
        NoExceptions();
    }

    [Fact]
    public void LaterStartsDoNotAskForSignIn()
    {
        // With this flag saved, the start skips the sign-in that the first test sees.
        Saved(Constants.PlayerPrefIsNotFirstGameStart, 1);
        StartGame();
        EngineHost.Run(0.1f);
        Assert.False(Social.localUser.authenticated);
        Assert.True(Find("PlayGamesNotConnected").activeSelf);
    }

    [Fact]
    public void PlayAtHardStartsARunWithRocketsClimbingFromTheSpawnLine()
    {
        StartGame();
        Do("press UI Play Hard");

        Assert.Equal(GameState.Playing, GameManager.Instance.CurrentState);
        Assert.Equal(DifficultyKind.Hard, GameManager.Instance.CurrentDifficulty.DifficultyKind);
        Assert.Equal("0", TextOf("ScoreText"));
        Assert.True(Find("GameUI").activeSelf);
        // The sky entered its SkyTrigger state (the one 2 s long).
        Assert.Equal(2f, Find("Sky").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length);
        Assert.NotNull(Find("ExplosionAreaHigh"));
        Assert.NotNull(Find("ExplosionAreaLowDown"));

        RocketController rocket = null;
        // Waits at most 2 s for the first rocket; it is captured at its spawn point before it
        // moves far.
        Assert.True(PlayUntil(() => (rocket = Rockets().FirstOrDefault()) != null, 2f));
        var start = rocket.transform.position;
        // Rockets spawn at y about -9 (±0.2) and anywhere within x ±4.
        Assert.InRange(start.y, -9.2f, -8.8f);
        Assert.InRange(start.x, -4f, 4f);
        // Plain engine frames are used here, not PlayUntil, so nothing taps the rocket while it
        // climbs; after 2 s it must be more than 1 unit higher.
        EngineHost.Run(2f);
        Assert.True(rocket.transform.position.y > start.y + 1f);
        NoExceptions();
    }

    [Fact]
    public void TappingARocketBurstsItAndScoresByHeightTimesTheCombo()
    {
        StartGame();
        Do("click PlayButton");
        // A burst height of float.MaxValue turns off auto-bursting, so rockets can climb to the
        // high area at y 4.6 and above.
        Assert.True(PlayUntil(() => Rockets().Any(cur => cur.transform.position.y >= 4.6f), 8f, float.MaxValue));
        var rocket = Rockets().First(cur => cur.transform.position.y >= 4.6f);
        var rocketCount = Rockets().Length;

        // A tap at this screen point, away from the rockets, must change nothing: no score, no
        // rocket lost, no explosion.
        Do("tap 40 1240");
        Assert.Equal(0, ScoreManager.Instance.Score);
        Assert.Equal(rocketCount, Rockets().Length);
        Assert.Empty(Live<ExplosionScript>());

        TapAt(rocket.transform.position);
        Assert.DoesNotContain(Rockets(), cur => cur.transform.position.y >= 4.6f);
        Assert.Single(Live<ExplosionScript>());
        Assert.StartsWith("Explosion", SoundManager.Instance.SfxSource.clip.name);
        // The high-area hit scores 10 at x1 and raises the combo to x3.
        Assert.Equal("10", TextOf("ScoreText"));
        Assert.Equal("x3", TextOf("MultiplierText"));

        // The low-area hit still scores with the x3 of the hit before.
        Assert.True(PlayUntil(() => (rocket = Rockets().FirstOrDefault(cur => cur.transform.position.y > 1.2f && cur.transform.position.y < 4.3f)) != null, 6f, float.MaxValue));
        TapAt(rocket.transform.position);
        // 25 - 10 = 15 at x3, so the low-area hit is worth 5: 10 + 5 × 3 = 25. That hit then drops
        // the combo to x2.
        Assert.Equal("25", TextOf("ScoreText"));
        Assert.Equal("x2", TextOf("MultiplierText"));
        NoExceptions();
    }

    [Fact]
    public void ASplitterBurstsIntoPartsAndTappingThemAllGivesABalloon()
    {
        var parts = BurstASplitter();
        // A splitter bursts into exactly three parts.
        Assert.Equal(3, parts.Length);
        foreach (var part in parts)
        {
            var score = ScoreManager.Instance.Score;
            // Tapping a part deactivates it and adds to the score.
            TapAt(part.transform.position);
            Assert.False(part.gameObject.activeSelf);
            Assert.True(ScoreManager.Instance.Score > score);
        }
        // Only once every part has been tapped does a single balloon appear.
        Assert.Single(Live<BonusCrateController>());
        NoExceptions();
    }

    [Fact]
    public void FinalExplosionBurstsOnlyTheSplitPartsStillFlying()
    {
        var parts = BurstASplitter();
        var reports = 0;
        // Counts each SplitterPartDestroyed report from here on.
        EventManager.SplitterPartDestroyed.AttachHandler((sender, e) => reports++);
        TapAt(parts[0].transform.position);
        Pick(BoosterKind.ExplodeAll);
        // The part tapped by hand and the parts burst by ExplodeAll together report once each. One
        // report per part means the tapped part is not burst a second time.
        Assert.Equal(parts.Length, reports);
        // Clearing the parts this way still yields exactly one balloon.
        Assert.Single(Live<BonusCrateController>());
        NoExceptions();
    }

    [Fact]
    public void PoppingABalloonStartsItsBoosterWithABadgeUntilItRunsOut()
    {
        StartGame();
        // The run must outlast the booster; a bad booster can let a rocket through.
        GameManager.Instance.DisableGaveOver = true;
        Do("press UI Play Impossible");
        BonusCrateController balloon = null;
        // Waits for a balloon that has risen above y -7, then pops it by tapping.
        Assert.True(PlayUntil(() => (balloon = Live<BonusCrateController>().FirstOrDefault(cur => cur.transform.position.y > -7f)) != null, 8f));
        var kind = balloon.BoosterKind;
        TapAt(balloon.transform.position);

        // Popping shows the booster's text as a TextMesh in the scene.
        Assert.Contains(Live<TextMesh>(), cur => cur.text == Booster.GetBoosterText(kind));
        Assert.True(GameLevel.Instance.IsBoosterEnabled(kind));
        // Exactly one badge shows, and it belongs to the booster just started.
        var booster = Badges().Single().Booster;
        Assert.Equal(kind, booster.Kind);

        // Lets 2 s of play pass, with auto-bursting, so the booster's PassedTime grows past 1.9.
        PlayUntil(() => false, 2f);
        Assert.True(booster.PassedTime > 1.9f);
        // Picking the same kind again restarts its time at zero and keeps one badge, not two.
        Pick(kind);
        Assert.True(booster.PassedTime < 0.1f);
        Assert.Single(Badges());

        // Waits until the booster switches off, with 0.5 s of margin beyond its Duration.
        Assert.True(PlayUntil(() => !GameLevel.Instance.IsBoosterEnabled(kind), booster.Duration + 0.5f));
        Assert.True(booster.PassedTime >= booster.Duration - 0.1f);
        // One more frame so the badge can be removed.
        EngineHost.Frame();
        // Its badge goes (a tap on a rocket may have popped another balloon meanwhile).
        Assert.DoesNotContain(Badges(), cur => cur.Booster == booster);
        NoExceptions();
    }

    [Fact]
    public void EachBoosterKindActs()
    {
        StartGame();
        Do("click PlayButton");
        // Invincibility is picked again at each step, so no rocket ends the run while the others are checked.
        Pick(BoosterKind.Invincibility);

        Pick(BoosterKind.SlowTime);
        // Slow Time sets the time scale to 0.6.
        Assert.Equal(0.6f, Time.timeScale, 3);
        // Fast Time sets 1.15 and switches Slow Time off, so the two never run together.
        Pick(BoosterKind.FastTime);
        Assert.Equal(1.15f, Time.timeScale, 3);
        Assert.False(GameLevel.Instance.IsBoosterEnabled(BoosterKind.SlowTime));
        GameLevel.Instance.DisableBooster(BoosterKind.FastTime);
        // Disabling Fast Time brings the time scale back to 1.
        Assert.Equal(1f, Time.timeScale);

        // Large Finger: a tap 1.2 beside a rocket only hits with the doubled precision of 0.8.
        var rocket = WaitForRocket(-6f, 0f);
        Assert.False(TapHits(rocket.transform.position + new Vector3(1.2f, 0f)));
        Pick(BoosterKind.BigTouch);
        Assert.True(TapHits(rocket.transform.position + new Vector3(1.2f, 0f)));
        GameLevel.Instance.DisableBooster(BoosterKind.BigTouch);

        // Swipe: a finger held above a climbing rocket only hits it with the booster.
        Pick(BoosterKind.Invincibility);
        // The rocket is taken low, between y -6 and -1, so it climbs up through the held point.
        Assert.False(HoldHits(WaitForRocket(-6f, -1f)));
        Pick(BoosterKind.Swipe);
        Assert.True(HoldHits(WaitForRocket(-6f, -1f)));
        GameLevel.Instance.DisableBooster(BoosterKind.Swipe);

        Pick(BoosterKind.Invincibility);
        Pick(BoosterKind.DoublePoints);
        rocket = WaitForRocket(4.6f, 8f);
        // Expected gain is 10 for the high area × the current combo × 2 for Double Points; at
        // combo x3 that is 10 × 3 × 2 = 60.
        var expected = ScoreManager.Instance.Score + 10 * ScoreManager.Instance.CurrentComboMultiplier * 2;
        TapAt(rocket.transform.position);
        Assert.Equal(expected, ScoreManager.Instance.Score);
        GameLevel.Instance.DisableBooster(BoosterKind.DoublePoints);

        Pick(BoosterKind.Invincibility);
        Pick(BoosterKind.Cloaking);
        var before = Rockets();
        // Except(before) keeps only a rocket spawned after Cloaking began. Its tip must be almost
        // fully transparent.
        Assert.True(PlayUntil(() => (rocket = Rockets().Except(before).FirstOrDefault()) != null, 3f, float.MaxValue));
        Assert.True(rocket.transform.Find("Tip").GetComponent<SpriteRenderer>().color.a < 0.1f);
        GameLevel.Instance.DisableBooster(BoosterKind.Cloaking);

        // Rocket Barrage: more than the three rockets Normal allows at once; Crazy Rockets: crazy ones come on Normal.
        Pick(BoosterKind.Invincibility);
        Pick(BoosterKind.DoubleRocketCount);
        // Normal allows at most three rockets at once, so more than three shows the barrage is
        // working.
        Assert.True(PlayUntil(() => Rockets().Length > 3, 4f, float.MaxValue));
        Pick(BoosterKind.CrazyRockets);
        Assert.True(PlayUntil(() => Rockets().Any(cur => cur.RocketKind.ToString().StartsWith("Crazy")), 4f, float.MaxValue));
        GameLevel.Instance.DisableBooster(BoosterKind.CrazyRockets);
        // After Crazy Rockets is disabled, Normal's crazy-rocket range reads 3 to 5.
        Assert.Equal(3, GameManager.Instance.CurrentDifficulty.CrazyRocketRangeMin);
        Assert.Equal(5, GameManager.Instance.CurrentDifficulty.CrazyRocketRangeMax);

        // Invincibility: a rocket passing the top is only removed.
        rocket = WaitForRocket(8.5f, 9f);
        // Within half a second the rocket near the top is deactivated or below y 8, and the run is
        // still Playing.
        Assert.True(PlayUntil(() => !rocket.gameObject.activeSelf || rocket.transform.position.y < 8f, 0.5f, float.MaxValue));
        Assert.Equal(GameState.Playing, GameManager.Instance.CurrentState);
        GameLevel.Instance.DisableBooster(BoosterKind.DoubleRocketCount);

        Pick(BoosterKind.Invincibility);
        Pick(BoosterKind.Laser);
        // Laser shows both emitters; a LaserBeam object must then appear and the score must rise.
        Assert.True(Find("LaserLeft").activeSelf && Find("LaserRight").activeSelf);
        var score = ScoreManager.Instance.Score;
        Assert.True(PlayUntil(() => EngineHost.SceneObjects.Any(cur => cur.name.StartsWith("LaserBeam")), 4f, float.MaxValue));
        Assert.True(ScoreManager.Instance.Score > score);
        GameLevel.Instance.DisableBooster(BoosterKind.Laser);
        Assert.False(Find("LaserLeft").activeSelf);

        // Makes sure at least one rocket is in play, so ExplodeAll has something to burst and the
        // score can rise.
        WaitForRocket(-8f, 8f);
        score = ScoreManager.Instance.Score;
        Pick(BoosterKind.ExplodeAll);
        Assert.Empty(Rockets());
        Assert.True(ScoreManager.Instance.Score > score);
        NoExceptions();
    }

    [Fact]
    public void ACoinFromACoinRocketAddsOneAndAnUntouchedOneFades()
    {
        StartGame();
        Do("click PlayButton");
        CoinController coin = null;
        // Auto-bursting starts at y 2 here, and the wait for the first coin lasts up to 15 s.
        Assert.True(PlayUntil(() => (coin = Live<CoinController>().FirstOrDefault()) != null, 15f, 2f));
        TapAt(coin.transform.position);

        Assert.Equal(1, ScoreManager.Instance.Coins);
        // The preferences file named by FIREWORKS_PREFS holds the coin count as a tab-separated
        // line.
        Assert.Contains("i\tCoins\t1\n", File.ReadAllText(Environment.GetEnvironmentVariable("FIREWORKS_PREFS")));
        // All five coin labels across the menus show the new total.
        foreach (var name in new[] { "StartCoinText", "GameCoinText", "GameOverCoinText", "BonusUICoinText", "StoreCoinText" })
        {
            Assert.Equal("1", TextOf(name));
        }

        var first = coin;
        // Waits for a coin other than the first one.
        Assert.True(PlayUntil(() => (coin = Live<CoinController>().FirstOrDefault(cur => cur != first)) != null, 15f, 2f));
        // Rockets are burst high above now, away from the coin.
        Assert.True(PlayUntil(() => coin == null, 6.5f, 6f));
        // The faded coin adds nothing.
        Assert.Equal(1, ScoreManager.Instance.Coins);
        NoExceptions();
    }

    [Fact]
    public void ARocketPassingTheTopEndsTheRunAndPlayStartsAFreshOne()
    {
        // A saved best of 5 makes the 10 scored below a new high score.
        Saved(Constants.PlayerPrefHighScore, 5);
        StartGame();
        Do("click PlayButton");
        var rocket = WaitForRocket(4.6f, 8f);
        TapAt(rocket.transform.position);
        Assert.Equal(10, ScoreManager.Instance.Score);

        // With auto-bursting off, rockets reach the top and end the run within 10 s.
        Assert.True(PlayUntil(() => GameManager.Instance.CurrentState == GameState.GameOver, 10f, float.MaxValue));
        long best;
        // The new best reaches the leaderboard, the preferences file and the game-over texts.
        Assert.True(PlayGamesPlatform.Instance.TryGetBestScore(Board, out best));
        Assert.Equal(10, best);
        Assert.Contains("i\tHighScore\t10\n", File.ReadAllText(Environment.GetEnvironmentVariable("FIREWORKS_PREFS")));
        Assert.Empty(Rockets());
        Assert.True(Find("GameOverUI").activeSelf);
        Assert.Equal("10", TextOf("GameOverScoreText"));
        Assert.Equal("10", TextOf("GameOverHighScoreText"));
        Assert.True(Find("NewHighScoreBanner").activeSelf);
        Assert.True(SoundManager.Instance.SfxSourceHighscore.isPlaying);
        // The most recently created banner is visible on the game-over screen.
        Assert.True(BannerClient.LastCreated.IsVisible);

        Do("click RetryButton");
        Assert.Equal(GameState.Playing, GameManager.Instance.CurrentState);
        Assert.False(Find("GameOverUI").activeSelf);
        Assert.DoesNotContain(BannerClient.Created, cur => cur.IsVisible);
        // Each Play requests a new banner; the ones before it are destroyed.
        Assert.All(BannerClient.Created.Take(BannerClient.Created.Count - 1), cur => Assert.True(cur.IsDestroyed));
        Assert.Equal("0", TextOf("ScoreText"));
        // Retry resets the score to 0 and the combo to x1, and a rocket comes within 2.5 s.
        Assert.Equal("x1", TextOf("MultiplierText"));
        Assert.True(PlayUntil(() => Rockets().Any(), 2.5f));
        NoExceptions();
    }

    [Fact]
    public void PauseFreezesTheRunAndResumeKeepsScoreAndBadges()
    {
        StartGame();
        Do("click PlayButton");
        var rocket = WaitForRocket(1f, 8f);
        TapAt(rocket.transform.position);
        var score = TextOf("ScoreText");
        Assert.NotEqual("0", score);
        Pick(BoosterKind.DoublePoints);
        // Keeps a low rocket to watch while paused.
        rocket = WaitForRocket(-8f, 4f);

        Do("click PauseButton");
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Find("PauseUI").activeSelf);
        Assert.False(Find("GameUI").activeSelf);
        var position = rocket.transform.position;
        var passed = Badges().Single().Booster.PassedTime;
        // A second of waiting while paused must leave both the rocket's position and the badge's
        // PassedTime unchanged.
        Do("wait 1");
        Assert.Equal(position, rocket.transform.position);
        Assert.Equal(passed, Badges().Single().Booster.PassedTime);

        Do("click ResumeButton");
        Assert.Equal(GameState.Playing, GameManager.Instance.CurrentState);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(score, TextOf("ScoreText"));
        Assert.Equal(BoosterKind.DoublePoints, Badges().Single().Booster.Kind);
        Do("wait 0.2");
        // After resuming, the rocket climbs again.
        Assert.True(rocket.transform.position.y > position.y);
        NoExceptions();
    }

    [Fact]
    public void ResumingKeepsTheRocketSpawnRate()
    {
        StartGame();
        Do("click PlayButton");
        // One rocket a second, with room for all of them.
        Difficulty.Current.MinRocketDelayInSeconds = Difficulty.Current.MaxRocketDelayInSeconds = 1f;
        Difficulty.Current.MaxActiveRocketCount = 20;
        Do("click PauseButton");
        Do("click ResumeButton");
        // At one rocket a second, 3.5 s allows three spawns. Exactly three shows the spawn rate
        // holds across pause and resume.
        Do("wait 3.5");
        Assert.Equal(3, Rockets().Length);
        NoExceptions();
    }

    /// <summary>Starts a run, taps the first splitter that climbs into view and lets its parts fly apart for a second; the parts.</summary>
    private SplitExplosionPartController[] BurstASplitter()
    {
        StartGame();
        Do("click PlayButton");
        RocketController splitter = null;
        // done is checked before any burst, so a splitter is caught above y 0 before PlayUntil's
        // bursting at 3 can tap it.
        Assert.True(PlayUntil(() => (splitter = Rockets().FirstOrDefault(cur => cur.IsSplitter && cur.transform.position.y > 0f)) != null, 20f));
        TapAt(splitter.transform.position);
        // The parts are collected right after the tap. The following second of plain frames lets
        // them fly apart without being tapped.
        var parts = Live<SplitExplosionPartController>();
        EngineHost.Run(1f);
        return parts;
    }

    /// <summary>
    /// Collects every scene object carrying a BoosterUI; the tests treat each one as the badge of a
    /// running booster.
    /// </summary>
    private static BoosterUI[] Badges()
    {
        return EngineHost.SceneObjects.Select(cur => cur.GetComponent<BoosterUI>()).Where(cur => cur != null).ToArray();
    }

    /// <summary>What a popped balloon of that kind raises (the balloon prefab stands in for the balloon).</summary>
    private static void Pick(BoosterKind kind)
    {
        var balloon = GameLevel.Instance.BonusBalloonPrefab.GetComponent<BonusCrateController>();
        // ByPlayer is set so the event reads as a player's pop.
        EventManager.BonusBalloonDestroyed.Raise(balloon, new BonusBalloonDestroyedEventArgs { BoosterKind = kind, ByPlayer = true });
        Assert.True(GameLevel.Instance.IsBoosterEnabled(kind));
    }

    /// <summary>
    /// A tap counts as a hit only if the score rises.
    /// </summary>
    private bool TapHits(Vector3 world)
    {
        var score = ScoreManager.Instance.Score;
        TapAt(world);
        return ScoreManager.Instance.Score > score;
    }

    /// <summary>Holds a finger 1.5 above the rocket (beyond the hit precision) while it climbs through.</summary>
    private bool HoldHits(RocketController rocket)
    {
        var score = ScoreManager.Instance.Score;
        // Converts the world point 1.5 above the rocket to the screen coordinates the hold command
        // takes.
        var point = Camera.main.WorldToScreenPoint(rocket.transform.position + new Vector3(0f, 1.5f));
        // Invariant culture keeps a '.' decimal separator in the command whatever the machine's
        // locale.
        Do(string.Format(CultureInfo.InvariantCulture, "hold {0} {1} 1.5", point.x, point.y));
        return ScoreManager.Instance.Score > score;
    }

    /// <summary>
    /// Returns the first rocket strictly between minY and maxY. It waits up to 8 s with
    /// auto-bursting off and fails the test if none comes.
    /// </summary>
    private RocketController WaitForRocket(float minY, float maxY)
    {
        RocketController rocket = null;
        Assert.True(PlayUntil(() => (rocket = Rockets().FirstOrDefault(cur => cur.transform.position.y > minY && cur.transform.position.y < maxY)) != null, 8f, float.MaxValue));
        return rocket;
    }

    /// <summary>
    /// Runs frames until done holds (false after that many seconds), bursting like a player any rocket that climbs
    /// above burstAbove.
    /// </summary>
    private bool PlayUntil(Func<bool> done, float seconds, float burstAbove = 3f)
    {
        // The limit is seconds × 60 steps, so 2 s allows 120 steps.
        for (var frames = 0; frames < seconds * 60; frames++)
        {
            if (done())
            {
                return true;
            }
            // Takes the highest rocket above burstAbove, the one closest to passing the top.
            var rocket = Rockets().Where(cur => cur.transform.position.y > burstAbove).OrderByDescending(cur => cur.transform.position.y).FirstOrDefault();
            if (rocket != null)
            {
                TapAt(rocket.transform.position);
                // The extra increment makes a tapping step count twice against the limit.
                frames++;
            }
            else
            {
                EngineHost.Frame();
            }
        }
        // One last check after the limit, so a condition met on the final step still counts.
        return done();
    }
}
