using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class ServiceTests : GameTest
{
    [Fact]
    public void StoreItemsTakeTitlePriceAndAvailabilityFromTheProducts()
    {
        EngineHost.LoadScene(SceneBuilder.GameSceneName);
        // The store still lists Ring but no longer sells it.
        StoreCatalogue.Remove("fireworks_ring");
        EngineHost.Run(0.1f);
        var peony = Item("fireworks_peony");
        var ring = Item("fireworks_ring");
        Assert.True(peony.FoundInStore && peony.IsAvailableToPurchase);
        Assert.Equal("Peony", peony.ItemName);
        Assert.Equal("0.99 USD", peony.PriceText);
        Assert.True(ring.FoundInStore);
        Assert.False(ring.IsAvailableToPurchase);
        Assert.DoesNotContain(ring, IAPController.Instance.AvailableStoreItems);

        Assert.True(Commands.Execute("click StoreButton", Output), Output.ToString());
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
        IAPController.Instance.UnlockLocal(Item("fireworks_peony"));
        Assert.Equal("fireworks_peony|fireworks_ring", PlayerPrefs.GetString(Constants.PlayerPrefUnlockedFireworksItems));

        Restart();
        Assert.True(Item("fireworks_peony").IsUnlockedLocally);
        Assert.True(Item("fireworks_ring").IsUnlockedLocally);
        Assert.False(Item("fireworks_willow").IsUnlockedLocally);
        NoExceptions();
    }

    [Fact]
    public void AnAchievementIsReportedUnlockedOnlyAfterTheServiceAnswers()
    {
        var unlocked = new List<Achievement>();
        StartGame();
        EventManager.AchievementUnlocked.AttachHandler((sender, e) => unlocked.Add(e.Achievement));
        Assert.True(Commands.Execute("click PlayButton", Output), Output.ToString());
        RocketController rocket = null;
        for (var i = 0; i < 300 && rocket == null; i++)
        {
            EngineHost.Frame();
            rocket = EngineHost.SceneObjects.Where(cur => cur.activeInHierarchy).Select(cur => cur.GetComponent<RocketController>())
                .FirstOrDefault(cur => cur != null && cur.transform.position.y > -7f);
        }
        typeof(ScoreManager).GetField("_Score", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(ScoreManager.Instance, 4999);

        var point = Camera.main.WorldToScreenPoint(rocket.transform.position);
        EngineHost.SetTouches(new Touch { fingerId = 0, position = new Vector2(point.x, point.y) });
        EngineHost.Frame();
        EngineHost.SetTouches();
        Assert.InRange(ScoreManager.Instance.Score, 5000, 9999);
        Assert.Empty(unlocked);
        Assert.False(Find("PlayHardButton").activeSelf);

        EngineHost.Frame();
        Assert.Contains(unlocked, cur => cur is GettingTheHangOfItAchievement && cur.IsUnlocked);
        Assert.True(Find("PlayHardButton").activeSelf);
        NoExceptions();
    }

    private static FireworksStoreItem Item(string id)
    {
        return IAPController.Instance.StoreItems.Single(cur => cur.GeneralID == id);
    }
}
