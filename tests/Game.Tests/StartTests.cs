/*
 * Starts from the loading scene with a saved best score of 42 and 7 coins, waits 3.9 s for the
 * Ready scene, then checks the ready state, endless mode and both numbers shown.
 */
using StandIn;
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void LoadingSceneOpensTheReadyScreenWithBestScoreAndCoins()
    {
        PlayerPrefs.SetInt("BestScore", 42);
        PlayerPrefs.SetInt("Coin", 7);
        Wait(3.9f);
        Assert.Equal("Ready", Engine.ActiveScene);
        ToReadyScreen();
        Assert.True(GameController.Instance.IsReady());
        Assert.Equal(GameMode.ENDLESS, GameLogic.gameMode);
        Assert.Equal("42", UI.Instance.ready.textScore.text);
        Assert.Equal("7", UI.Instance.ready.textCoin.text);
        NoErrors();
    }
}
