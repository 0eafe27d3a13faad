/*
 * Checks the loader scene hands over to the game scene. There is no GameManager after 0.9 s, but
 * by 1.4 s the game is Initializing and the start menu shows the 12 saved coins.
 */
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void LoaderLoadsTheGameSceneAndReachesTheStartMenu()
    {
        Saved(Constants.PlayerPrefCoins, 12);
        EngineHost.LoadScene(SceneBuilder.LoaderSceneName);
        EngineHost.Run(0.9f);
        // The engine's overloaded == lets a missing manager compare equal to null here.
        Assert.True(GameManager.Instance == null);
        EngineHost.Run(0.5f);
        Assert.Equal(GameState.Initializing, GameManager.Instance.CurrentState);
        Assert.Equal("12", TextOf("StartCoinText"));
        NoExceptions();
    }
}
