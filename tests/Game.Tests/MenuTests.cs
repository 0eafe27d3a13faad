using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using GoogleMobileAds.Api;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTest
{
    /// <summary>
    /// Ids the game reports to the play service. The log checks below quote them, so they must
    /// match the ids the game uses.
    /// </summary>
    private const string Board = "YOUR_LEADERBOARD_ID";
    private const string HangOfIt = "YOUR_ACHIEVEMENT_ID_GETTING_THE_HANG_OF_IT";

    [Fact]
    public void MusicToggleFollowsTheGameStateSwitchesTheIconAndIsRemembered()
    {
        StartGame();
        Assert.Equal("MusicOn", Icon());
        // The toggle must change the icon at once. The check after Restart shows the setting is
        // also saved.
        Click("MusicButton");
        Assert.Equal("MusicOff", Icon());
        Click("PlayButton");
        // Music stays silent when play starts while the toggle is off.
        Assert.False(SoundManager.Instance.MusicSource.isPlaying);

        Restart();
        Assert.Equal("MusicOff", Icon());
        Click("MusicButton");
        Assert.Equal("MusicOn", Icon());
        Click("PlayButton");
        Assert.True(SoundManager.Instance.MusicSource.isPlaying);
        // Pause stops the music and Resume starts it again, but only when the toggle is on.
        Click("PauseButton");
        Assert.False(SoundManager.Instance.MusicSource.isPlaying);
        Click("ResumeButton");
        Assert.True(SoundManager.Instance.MusicSource.isPlaying);
        NoExceptions();
    }

    [Fact]
    public void GiftBallGivesCoinsSavesTheTimeAndLengthensTheWait()
    {
        // A gift time one day ago makes the gift due. The Save inside Saved on the next line
        // writes this string to the prefs file too.
        PlayerPrefs.SetString(Constants.PlayerPrefGiftTime, DateTime.Now.AddDays(-1).ToString());
        // Table entry 4 is stored, so a collected gift must move it to 5, as checked below.
        Saved(Constants.PlayerPrefGiftTableNumber, 4);
        StartGame();
        Assert.Equal("Free Gift", TextOf("GiftBoxText"));

        Click("GiftBoxButton");
        TapAt(Find("GiftBall(Clone)").transform.position);
        // Coins are credited after the ball is tapped and its animation runs. Three seconds is 180
        // frames in RunUntil.
        Assert.True(RunUntil(() => ScoreManager.Instance.Coins > 0, 3));
        var coins = ScoreManager.Instance.Coins;
        // The player started with no coins, so the gift alone must give between 40 and 119.
        Assert.InRange(coins, 40, 119);
        Assert.Equal(coins, PlayerPrefs.GetInt(Constants.PlayerPrefCoins));
        Assert.Equal(coins.ToString(), TextOf("BonusCoinUI"));
        // The stored gift time must be reset to about now, so that the next wait counts from the
        // collection.
        Assert.InRange(DateTime.Now - DateTime.Parse(PlayerPrefs.GetString(Constants.PlayerPrefGiftTime)), TimeSpan.Zero, TimeSpan.FromMinutes(1));
        Assert.Equal(5, PlayerPrefs.GetInt(Constants.PlayerPrefGiftTableNumber));

        // Table entry 5 is a three-hour wait.
        Click("BonusBackButton");
        Assert.Equal("Next Gift in 2h", TextOf("GiftBoxText"));
        // While the wait runs, the gift button is hidden.
        Assert.False(Find("GiftBoxButton").activeSelf);
        NoExceptions();
    }

    [Fact]
    public void PrizeBallCostsHundredCoinsUnlocksAFireworksTypeAndActivatesIt()
    {
        // 400 coins pay for exactly four draws at 100 each.
        Saved(Constants.PlayerPrefCoins, 400);
        StartGame();
        ToGameOver();
        Assert.True(Find("PrizeBox").activeInHierarchy);
        Click("PrizeButton");

        // Four draws from three types: at least one repeats and says "try again".
        FireworksStoreItem item = null;
        var tryAgain = false;
        // coins is the balance expected after each draw: 300, 200, 100, then 0.
        for (var coins = 300; coins >= 0; coins -= 100)
        {
            // Snapshot of the unlocked list taken before the draw, so a repeat can be told from a
            // new unlock.
            var unlockedBefore = PlayerPrefs.GetString(Constants.PlayerPrefUnlockedFireworksItems);
            TapAt(Find("GiftBall(Clone)").transform.position);
            Assert.True(RunUntil(() => ScoreManager.Instance.Coins == coins, 3));
            EngineHost.Frame();
            item = IAPController.Instance.StoreItems.Single(cur => cur.name == TextOf("PrizeText"));
            tryAgain |= Find("TryagainText").activeInHierarchy;
            // "Try again" shows exactly when the drawn type was already unlocked before this draw.
            Assert.Equal(unlockedBefore.Contains(item.GeneralID), Find("TryagainText").activeInHierarchy);
            Assert.Contains(item.GeneralID, PlayerPrefs.GetString(Constants.PlayerPrefUnlockedFireworksItems));
            Assert.Contains(EngineHost.SceneObjects, cur => cur.name == item.FireworksEffect.name + "(Clone)");
            // The next-prize button is offered only while 100 coins remain, so it is hidden after
            // the fourth draw.
            Assert.Equal(coins >= 100, Find("NextPrizeButton").activeInHierarchy);
            if (coins >= 100)
            {
                Click("NextPrizeButton");
            }
        }
        Assert.True(tryAgain);

        // The type from the last draw is the one that gets activated and saved.
        Click("PrizeActivateButton");
        Assert.Equal(GameState.Playing, GameManager.Instance.CurrentState);
        Assert.Same(item, GameLevel.Instance.ActiveFireworksType);
        Assert.Equal(item.GeneralID, PlayerPrefs.GetString(Constants.PlayerPrefActiveFireworksType));
        NoExceptions();
    }

    [Fact]
    public void StoreSnapsToTheSwipedItemShowsItAndActivatesARandomAvailableType()
    {
        // Willow is unlocked beforehand, so the store has an owned type besides Classic.
        PlayerPrefs.SetString(Constants.PlayerPrefUnlockedFireworksItems, "fireworks_willow");
        StartGame();
        Click("StoreButton");
        // The three labels visible around the selected item. Random is selected first and needs no
        // purchase.
        Assert.Equal(new[] { "Random", "Classic", "Peony" }, Labels());
        Assert.True(Find("StoreActivateButton").activeInHierarchy);
        Assert.False(Find("BuyButtonContainer").activeInHierarchy);

        // Execute returns false when the command fails. Output is passed as the failure message. A
        // drag of -200 moves the selection one item on, to Peony.
        Assert.True(Commands.Execute("drag -200", Output), Output.ToString());
        Assert.Equal("Peony", FireworksStoreController.Instance.SelectedItem.name);
        Assert.Equal(new[] { "Classic", "Peony", "Willow" }, Labels());
        Assert.Equal("0.99 USD", TextOf("BuyPriceText"));
        Assert.True(Find("BuyButton").activeInHierarchy);
        Assert.False(Find("StoreActivateButton").activeInHierarchy);
        // Selecting an item spawns one sample of its explosion and plays a sample explosion sound.
        var samples = Samples("ExplosionPeony");
        Assert.Single(samples);
        Assert.StartsWith("SampleExplosion", SoundManager.Instance.SfxSource.clip.name);

        EngineHost.Run(1f);
        Click("StoreItemButton(Clone)", 3);
        // Clicking the item replays the sample, so a clone appears that was not in the earlier
        // list.
        Assert.NotEmpty(Samples("ExplosionPeony").Except(samples));

        // A drag of 400 moves the selection back two items, to Random.
        Assert.True(Commands.Execute("drag 400", Output), Output.ToString());
        Assert.Equal("Random", FireworksStoreController.Instance.SelectedItem.name);
        Click("StoreActivateButton");
        Assert.Equal(GameState.Playing, GameManager.Instance.CurrentState);
        var active = GameLevel.Instance.ActiveFireworksType;
        // Random picks only among available types: Classic and the unlocked Willow, never the
        // unbought Peony.
        Assert.Contains(active.name, new[] { "Classic", "Willow" });
        Assert.Equal(active.GeneralID, PlayerPrefs.GetString(Constants.PlayerPrefActiveFireworksType));
        Assert.True(RunUntil(() => Rockets().Any(), 3));
        // Every live rocket must carry the chosen type's effect.
        Assert.All(Rockets(), cur => Assert.Same(active.FireworksEffect, cur.ExplosionEffect));
        NoExceptions();
    }

    [Fact]
    public void BuyIsDeclinedByTheStoreUnlessItPaysAndRestoreIsNotSupported()
    {
        StartGame();
        Click("StoreButton");
        Assert.True(Commands.Execute("drag -200", Output), Output.ToString());
        var peony = FireworksStoreController.Instance.SelectedItem;

        // Purchases are declined by default, because NewProcess calls PayForTests(false).
        var log = Log(() =>
        {
            Click("BuyButton");
            EngineHost.Run(0.1f);
        });
        Assert.Contains("OnPurchaseFailed: FAIL", log);
        Assert.Contains("PaymentDeclined", log);
        Assert.False(peony.IsAvailable);
        Assert.True(Find("BuyButton").activeInHierarchy);

        UnityPurchasing.PayForTests(true);
        Click("BuyButton");
        EngineHost.Run(0.1f);
        Assert.True(peony.IsPurchased);
        Assert.False(Find("BuyButtonContainer").activeInHierarchy);
        Assert.True(Find("StoreActivateButton").activeInHierarchy);

        Assert.Contains("RestorePurchases FAIL. Not supported", Log(() => Click("RestoreButton")));
        NoExceptions();
    }

    [Fact]
    public void RewardedVideoAddsCoinsShowsTheBonusTextAndReloads()
    {
        // 60 coins is below one 100-coin draw, so the prize box starts hidden.
        Saved(Constants.PlayerPrefCoins, 60);
        StartGame();
        ToGameOver();
        Assert.True(Find("AdRewardBox").activeInHierarchy);
        Assert.False(Find("PrizeBox").activeInHierarchy);

        Find("RewardVideoButton").GetComponent<Button>().onClick.Invoke();
        Assert.False(Find("AdRewardBox").activeInHierarchy);
        // The ad adds 50 coins: 60 + 50 = 110. That is enough for a draw, so the prize box
        // appears.
        Assert.Equal("110", TextOf("GameOverCoinText"));
        Assert.True(Find("PrizeBox").activeInHierarchy);
        Assert.True(Find("GameOverCoinBonusText").activeInHierarchy);

        // After 1.9 s the ad box is back and the bonus text is still shown. After 0.2 s more the
        // text is gone, so the text lasts between 1.9 and 2.1 seconds.
        EngineHost.Run(1.9f);
        Assert.True(Find("AdRewardBox").activeInHierarchy);
        Assert.Equal(1, RewardBasedVideoAd.Instance.ShownCount);
        Assert.True(Find("GameOverCoinBonusText").activeInHierarchy);
        EngineHost.Run(0.2f);
        Assert.False(Find("GameOverCoinBonusText").activeInHierarchy);
        NoExceptions();
    }

    [Fact]
    public void ShowButtonsSignInFirstLoadThePlayerDataAndShowTheLists()
    {
        // The service already holds a best score of 1234 and the completed achievement, while the
        // game starts signed out.
        ServiceRecords(1234, HangOfIt);
        Saved(Constants.PlayerPrefIsNotFirstGameStart, 1);
        StartGame();
        Assert.True(Find("PlayGamesNotConnected").activeInHierarchy);
        Assert.False(Find("PlayGamesConnected").activeSelf);

        // One click signs in first, then shows the leaderboard. The high score is loaded from the
        // service.
        var log = Log(() =>
        {
            Click("LeaderboardButton");
            EngineHost.Run(0.1f);
        });
        Assert.True(Find("PlayGamesConnected").activeInHierarchy);
        Assert.False(Find("PlayGamesNotConnected").activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt(Constants.PlayerPrefIsGooglePlayAuthenticated));
        Assert.Equal(1234, ScoreManager.Instance.HighScore);
        Assert.Contains("Leaderboard " + Board + ": best 1234", log);

        Assert.Contains("Achievement " + HangOfIt + ": 100%", Log(() => Click("AchievementsButton")));
        NoExceptions();
    }

    [Fact]
    public void FirstRocketAndMultiplierTutorialsRunOnceAndAreSaved()
    {
        // Only the splitter tutorial is marked done, so the first-rocket and multiplier tutorials
        // run.
        Saved(Constants.PlayerPrefTutorialRocketSplitter, 1);
        StartGame(false);
        Click("PlayButton");
        // At 4.9 s the tutorial rocket is the only rocket and the hand has not appeared. By 5.1 s
        // the hand shows.
        EngineHost.Run(4.9f);
        var tutorialRocket = Rockets().Single();
        Assert.InRange(tutorialRocket.transform.position.y, -3f, 2f);
        Assert.DoesNotContain(EngineHost.SceneObjects, cur => cur.name == "TapHand(Clone)");
        EngineHost.Run(0.2f);
        Assert.Single(Rockets());
        Assert.Contains(EngineHost.SceneObjects, cur => cur.name == "TapHand(Clone)");

        var texts = new HashSet<TextMesh>();
        TapAt(tutorialRocket.transform.position);
        Collect(texts);
        // Tapping the tutorial rocket saves that tutorial as done and removes the hand.
        Assert.Equal(1, PlayerPrefs.GetInt(Constants.PlayerPrefTutorialFirstRocket));
        Assert.DoesNotContain(EngineHost.SceneObjects, cur => cur.name == "TapHand(Clone)");
        Assert.True(RunUntil(() => Rockets().Any(), 3));

        // Bursts per area, the tutorial rocket's included: four in the lowest, three in the others.
        var areas = new[] { ExplosionAreaKind.None, ExplosionAreaKind.Low, ExplosionAreaKind.High };
        for (var i = 0; i < 3; i++)
        {
            // Counting starts from the texts already collected for this area, so earlier bursts
            // count toward the target.
            for (var done = texts.Count(cur => cur.text == (i + 1) + "x"); done < (i == 0 ? 4 : 3); done++)
            {
                Burst(cur => InArea(cur, areas[i]));
                // texts is a set, so collecting the same TextMesh again does not count it twice.
                Collect(texts);
            }
        }
        Assert.Equal(3, texts.Count(cur => cur.text == "1x"));
        Assert.Equal(3, texts.Count(cur => cur.text == "2x"));
        Assert.Equal(3, texts.Count(cur => cur.text == "3x"));
        Assert.Equal(1, PlayerPrefs.GetInt(Constants.PlayerPrefTutorialMultiplierAndScore));
        NoExceptions();
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void SplitterTutorialStopsTimeUntilEachPartIsTapped(bool pauseAfterFirstTap)
    {
        Saved(Constants.PlayerPrefTutorialFirstRocket, 1);
        Saved(Constants.PlayerPrefTutorialMultiplierAndScore, 1);
        StartGame(false);
        Click("PlayButton");
        // Bursts rockets in the low area, at most ten times, until split parts appear.
        for (var i = 0; i < 10 && !Parts().Any(); i++)
        {
            Burst(cur => InArea(cur, ExplosionAreaKind.Low));
        }
        // The tutorial stops time by setting timeScale to 0.
        Assert.True(RunUntil(() => Time.timeScale == 0f, 4));
        var hand = Find("TapHand(Clone)");
        foreach (var part in Parts())
        {
            // The hand must point at each part, within 0.5 world units.
            Assert.InRange(Vector3.Distance(part.transform.position, hand.transform.position), 0f, 0.5f);
            // Half a second of frames passes, and time must stay stopped until the part is tapped.
            EngineHost.Run(0.5f);
            Assert.Equal(0f, Time.timeScale);
            TapAt(part.transform.position);
            if (pauseAfterFirstTap)
            {
                // Resuming sets the time going again, so the other parts fade out untapped.
                Click("PauseButton");
                Click("ResumeButton");
                break;
            }
        }
        // Once the parts are tapped, or fade after a resume, time runs at 1 again and no part is
        // left.
        Assert.True(RunUntil(() => Time.timeScale == 1f && !Parts().Any(), 1));
        Assert.DoesNotContain(EngineHost.SceneObjects, cur => cur.name == "TapHand(Clone)");
        Assert.Equal(1, PlayerPrefs.GetInt(Constants.PlayerPrefTutorialRocketSplitter));
        NoExceptions();
    }

    // ----- helpers -----

    private void Click(string name, int index = 1)
    {
        // Index 1 picks the first object with that name. Output collects the text of every command
        // and is shown on failure.
        Assert.True(Commands.Execute("click " + name + " " + index, Output), Output.ToString());
    }

    private void ToGameOver()
    {
        Click("PlayButton");
        // A round ends in GameOver within 15 seconds if no rocket is tapped.
        Assert.True(RunUntil(() => GameManager.Instance.CurrentState == GameState.GameOver, 15));
    }

    private static string Icon()
    {
        // The sprite's name stands for the toggle's state.
        return Find("MusicButton").GetComponent<Image>().sprite.name;
    }

    private static string[] Labels()
    {
        // Only enabled labels on active objects count, which are the ones the store shows.
        return EngineHost.SceneObjects.Where(cur => cur.name == "Label" && cur.activeInHierarchy)
            .Select(cur => cur.GetComponent<Text>()).Where(cur => cur.enabled).Select(cur => cur.text).ToArray();
    }

    private static List<GameObject> Samples(string effect)
    {
        // Matches clones by name, whether active or not.
        return EngineHost.SceneObjects.Where(cur => cur.name == effect + "(Clone)").ToList();
    }

    private static List<SplitExplosionPartController> Parts()
    {
        return EngineHost.SceneObjects.Where(cur => cur.activeInHierarchy)
            .Select(cur => cur.GetComponent<SplitExplosionPartController>()).Where(cur => cur != null).ToList();
    }

    private static bool InArea(RocketController rocket, ExplosionAreaKind area)
    {
        var y = rocket.transform.position.y;
        // The y range keeps out rockets outside (-7.5, 7.5). GetExplosionArea maps the height to a
        // scoring area.
        return y > -7.5f && y < 7.5f && ScoreManager.GetExplosionArea(y) == area;
    }

    /// <summary>Waits for a rocket that matches, then taps it.</summary>
    private void Burst(Func<RocketController, bool> match)
    {
        RocketController rocket = null;
        // The lambda assigns rocket, so the match found on the last frame is the one that gets
        // tapped.
        Assert.True(RunUntil(() => (rocket = Rockets().FirstOrDefault(match)) != null, 10), "no rocket to burst");
        TapAt(rocket.transform.position);
    }

    private static void Collect(HashSet<TextMesh> texts)
    {
        // Adds every TextMesh now in the scene. The set makes repeated calls safe.
        foreach (var text in EngineHost.SceneObjects.Select(cur => cur.GetComponent<TextMesh>()).Where(cur => cur != null))
        {
            texts.Add(text);
        }
    }

    /// <summary>What the service kept from an earlier session: a best score and completed achievements; signed out now.</summary>
    private static void ServiceRecords(long best, params string[] completed)
    {
        // Signs in and runs one frame before reporting, so the reports land on a signed-in user.
        var platform = PlayGamesPlatform.Activate();
        platform.localUser.Authenticate(null);
        EngineHost.Frame();
        platform.ReportScore(best, Board, null);
        foreach (var id in completed)
        {
            platform.ReportProgress(id, 100, null);
        }
        // Sets authenticated to false through reflection, so the game starts signed out while the
        // service keeps the records.
        typeof(PlayGamesLocalUser).GetProperty("authenticated").SetValue(platform.localUser, false);
    }

    private static string Log(Action action)
    {
        // The finally block restores the previous writer even if the action throws, so later tests
        // keep their console.
        var console = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return log.ToString();
    }
}
