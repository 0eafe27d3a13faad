using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class ServiceTests : GameTest
{
    [Fact]
    public void StoreItemsTakeTitlePriceAndAvailabilityFromTheProducts()
    {
        // The scene is loaded directly, so Ring can be removed from the catalogue before the 0.1 s
        // run lets the store answer.
        EngineHost.LoadScene(SceneBuilder.GameSceneName);
        // The store still lists Ring but no longer sells it.
        StoreCatalogue.Remove("fireworks_ring");
        EngineHost.Run(0.1f);
        var peony = Item("fireworks_peony");
        var ring = Item("fireworks_ring");
        Assert.True(peony.FoundInStore && peony.IsAvailableToPurchase);
        Assert.Equal("Peony", peony.ItemName);
        // PriceText is formatted as amount and currency, unlike the localized "$0.99" string.
        Assert.Equal("0.99 USD", peony.PriceText);
        Assert.True(ring.FoundInStore);
        Assert.False(ring.IsAvailableToPurchase);
        // A found but unsellable item is left out of AvailableStoreItems.
        Assert.DoesNotContain(ring, IAPController.Instance.AvailableStoreItems);

        Assert.True(Commands.Execute("click StoreButton", Output), Output.ToString());
        // Opening the store and dragging by -540 brings the selection to Ring. Its buy controls
        // then show the lock: icon visible, no price, button disabled.
        Assert.True(Commands.Execute("drag -540", Output), Output.ToString());
        Assert.Same(ring, FireworksStoreController.Instance.SelectedItem);
        Assert.True(Find("BuyLockIcon").activeInHierarchy);
        Assert.False(Find("BuyPriceText").activeInHierarchy);
        Assert.False(Find("BuyButton").GetComponent<Button>().interactable);
        NoExceptions();
    }

    [Fact]
    public void LocalUnlocksAreSavedOnceAndReadBackAfterARestart()
    {
        StartGame();
        IAPController.Instance.UnlockLocal(Item("fireworks_peony"));
        IAPController.Instance.UnlockLocal(Item("fireworks_ring"));
        // Unlocking Peony a second time adds nothing; ids are stored '|'-separated in unlock
        // order.
        IAPController.Instance.UnlockLocal(Item("fireworks_peony"));
        Assert.Equal("fireworks_peony|fireworks_ring", PlayerPrefs.GetString(Constants.PlayerPrefUnlockedFireworksItems));

        // After a restart the unlocks are read back from the saved preferences; Willow was never
        // unlocked.
        Restart();
        Assert.True(Item("fireworks_peony").IsUnlockedLocally);
        Assert.True(Item("fireworks_ring").IsUnlockedLocally);
        Assert.False(Item("fireworks_willow").IsUnlockedLocally);
        NoExceptions();
    }

    [Fact]
    public void ScoreAchievementsUnlockOnlyAfterTheServiceAnswersAndRevealTheHardAndImpossibleButtons()
    {
        var unlocked = new List<Achievement>();
        StartGame();
        EventManager.AchievementUnlocked.AttachHandler((sender, e) => unlocked.Add(e.Achievement));
        Do("click PlayButton");
        RocketController rocket = null;
        Assert.True(RunUntil(() => (rocket = Rockets().FirstOrDefault(cur => cur.transform.position.y > -7f)) != null, 5));
        // Sets the private score to 9999, so one rocket hit lifts it past 10000.
        typeof(ScoreManager).GetField("_Score", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(ScoreManager.Instance, 9999);

        var point = Camera.main.WorldToScreenPoint(rocket.transform.position);
        // A touch held for exactly one frame and then cleared acts as a single tap on the rocket.
        EngineHost.SetTouches(new Touch { fingerId = 0, position = new Vector2(point.x, point.y) });
        EngineHost.Frame();
        EngineHost.SetTouches();
        Assert.True(ScoreManager.Instance.Score >= 10000);
        // Right after the hit no achievement has fired and the Hard button is still hidden.
        Assert.Empty(unlocked);
        Assert.False(Find("PlayHardButton").activeSelf);

        // The service answers on the next frame: "getting the hang of it" and "nailed it" reveal their start buttons.
        EngineHost.Frame();
        Assert.Contains(unlocked, cur => cur is GettingTheHangOfItAchievement);
        Assert.Contains(unlocked, cur => cur is NailedItAchievement);
        Assert.True(PlayGamesPlatform.Instance.GetAchievement("YOUR_ACHIEVEMENT_ID_NAILED_IT").completed);
        foreach (var button in new[] { "PlayHardButton", "RetryHardButton", "PlayImpossibleButton", "RetryImpossibleButton" })
        {
            Assert.True(Find(button).activeSelf, button);
        }
        NoExceptions();
    }

    /// <summary>
    /// Single throws when the id is missing or listed twice.
    /// </summary>
    private static FireworksStoreItem Item(string id)
    {
        return IAPController.Instance.StoreItems.Single(cur => cur.GeneralID == id);
    }
}
