/*
 * Drives endless mode through the whole game loop: starting a run through the tutorial, scoring on
 * level 1, the steering limit, dying on level 2, the records the end screen saves, the three kinds
 * of revive, the try-again reload and pause. Each test starts from the ready screen through the
 * shared helpers. The timings are tied to the road layout, so the asserted scores, tracks and
 * death times hold only while level 1 and level 2 keep their order and pieces.
 */
using StandIn;
using UnityEngine;
using Xunit;

// The endless road (host/Scenes.Maps.cs): level 1 has red balls, a coin, green jump boxes, green balls and a row
// red-green-red; level 2 starts with red-red-green, so a ball riding the centre dies there.
public class EndlessTests : GameTest
{
    static void StartRun()
    {
        // Ready, then the tutorial's OK, then 0.7 s so the run has begun before any test acts;
        // FirstRunShowsTheTutorialBeforePlay checks that IsPlaying turns true at this point.
        ToReadyScreen();
        Click("GameStateReady.End");
        Click("UITutorial.OnOk");
        Wait(0.7f);
    }

    static void DieOnLevel2()
    {
        StartRun();
        // Seven seconds from the start is past the move to track 2 (reached by 4.2 s in the
        // level-one test) and into that level's first row, where the ball dies.
        Wait(7f);
        Assert.True(UI.Instance.end.gameObject.activeSelf);
    }

    [Fact]
    public void FirstRunShowsTheTutorialBeforePlay()
    {
        ToReadyScreen();
        Click("GameStateReady.End");
        Assert.True(UI.Instance.tutorial.gameObject.activeSelf);
        // The tutorial holds the run back: the game is not playing while it is open.
        Assert.False(GameController.Instance.IsPlaying());
        Click("UITutorial.OnOk");
        Wait(0.7f);
        Assert.True(GameController.Instance.IsPlaying());
        Assert.True(UI.Instance.ingame.gameObject.activeSelf);
        // Dismissing the tutorial stores SHOW_TUTORIAL as 1.
        Assert.Equal(1, PlayerPrefs.GetInt("SHOW_TUTORIAL", 0));
        NoErrors();
    }

    [Fact]
    public void RidingLevelOneGainsItsBallsCoinAndColourThenJumpsToTheNextPiece()
    {
        StartRun();
        Wait(3f);
        var info = GameInfo.Instance;
        Assert.Equal(6, (int)info.Score);              // one ball of each row, worth 1, 2 and 3 with the combo
        // Three balls in a row leave the combo at 3, so the next matching ball is worth 4.
        Assert.Equal(3, Player.Instance.ComboCount);
        Assert.Equal("6", UI.Instance.ingame.textPoint.text);
        Assert.Equal(1, info.Coin);
        Assert.Equal("Green", Player.Instance.sphere.tag);
        // At 3 s the player is still on track 1; 1.2 s later the jump box has carried it to track
        // 2.
        Assert.Equal(1, Player.Instance.Track);
        Wait(1.2f);
        Assert.Equal(2, Player.Instance.Track);
        Assert.True(Player.Instance.IsLive);
        NoErrors();
    }

    [Fact]
    public void SteeringIsHeldWithinTheRoadAndReachesTheBallOfItsColour()
    {
        StartRun();
        Wait(3.2f);
        // Press then Move drags the ball 0.9 to the side, further than the road allows; its x
        // stops at RoadWidth, compared to three decimals.
        Press(0.5f);
        Move(0.9f);
        Assert.Equal(Player.RoadWidth, Player.Instance.ball.transform.localPosition.x, 3);
        Wait(2f);
        Assert.True(Player.Instance.IsLive);
        // 10 is the 6 from level 1 plus 4 for the fourth ball of the combo, so the steered ball
        // met a ball of its own colour instead of dying.
        Assert.Equal(10, (int)GameInfo.Instance.Score);
    }

    [Fact]
    public void ABallOfAnotherColourKillsAndTheEndScreenSavesTheBest()
    {
        DieOnLevel2();
        Assert.False(Player.Instance.IsLive);
        // The end screen and the saved best both hold the 6 points of level 1, and BestTrack holds
        // 2, the track where the ball died.
        Assert.Equal("6", UI.Instance.end.score.text);
        Assert.Equal(6, PlayerPrefs.GetInt("BestScore", 0));
        Assert.Equal(2, PlayerPrefs.GetInt("BestTrack", 0));
        Click("GameStateEnd.OnGoMain");
        Wait(1);
        // Going to main shows the ready screen with the records that were just saved.
        Assert.True(UI.Instance.ready.gameObject.activeSelf);
        Assert.Equal("6", UI.Instance.ready.textScore.text);
        Assert.Equal("2", UI.Instance.ready.textTrack.text);
        NoErrors();
    }

    [Fact]
    public void RevivesGoOnWithTheSameRunAndScore()
    {
        DieOnLevel2();
        // The plain revive is offered on the first death.
        Assert.True(UI.Instance.end.btnRevive.gameObject.activeInHierarchy);
        Click("GameStateEnd.OnRevive");
        Assert.True(Player.Instance.IsLive && GameController.Instance.IsPlaying());
        Assert.False(UI.Instance.end.gameObject.activeSelf);
        // The score carries over, so the revived run keeps its 6 points.
        Assert.Equal(6, (int)GameInfo.Instance.Score);
        // USEREVIVE counts plain revives used; ShopTests sets it to show the progress of skin 12.
        Assert.Equal(1, PlayerPrefs.GetInt("USEREVIVE", 0));
        Wait(10);                                              // the next death offers no second revive
        Assert.True(UI.Instance.end.gameObject.activeSelf);
        Assert.False(UI.Instance.end.btnRevive.gameObject.activeInHierarchy);
        NoErrors();
    }

    [Fact]
    public void ReviveByLifeOrCoinSpendsThemAndRefusesWithoutThem()
    {
        DieOnLevel2();
        Click("GameStateEnd.OnReviveByLife");
        // With no lives the life revive refuses with a notice and the player stays dead; the coin
        // revive does the same with no coins.
        Assert.Equal("没有足够的生命", UI.Instance.noticePopup.text.text);
        Click("GameStateEnd.OnReviveByCoin");
        Assert.Equal("金币不足", UI.Instance.noticePopup.text.text);
        Assert.False(Player.Instance.IsLive);

        // With two lives, one revive spends one and leaves 1.
        GameInfo.Instance.ReviveLife = 2;
        Click("GameStateEnd.OnReviveByLife");
        Assert.True(Player.Instance.IsLive);
        Assert.Equal(1, GameInfo.Instance.ReviveLife);

        // The revived ball dies again within 8 s, which opens the end screen for the coin revive.
        Wait(8f);
        Assert.False(Player.Instance.IsLive);
        GameInfo.Instance.Coin = 12;
        Click("GameStateEnd.OnReviveByCoin");
        Assert.True(Player.Instance.IsLive);
        // 12 coins less the revive's cost leaves 2, so a coin revive costs 10.
        Assert.Equal(2, GameInfo.Instance.Coin);
    }

    [Fact]
    public void TryAgainReloadsToTheSimpleReadyScreen()
    {
        DieOnLevel2();
        // Try again leads to the simple ready screen, not the full one, and that screen's start
        // button begins a new run.
        Click("GameStateEnd.OnTryAgain");
        Wait(1.5f);
        Assert.True(UI.Instance.simpleReady.gameObject.activeSelf);
        Assert.False(UI.Instance.ready.gameObject.activeSelf);
        Click("UISimpleReady.OnStart");
        Wait(1f);
        Assert.True(GameController.Instance.IsPlaying());
        Assert.True(Player.Instance.Track >= 1);
        NoErrors();
    }

    [Fact]
    public void PauseStopsTheRunUntilTryAgain()
    {
        StartRun();
        Click("GameStateInGame.OnPause");
        // Pause sets timeScale to 0, so a second of waiting leaves the player's z unchanged.
        Assert.Equal(0f, Time.timeScale);
        Assert.True(UI.Instance.pause.gameObject.activeSelf);
        var z = Player.Instance.transform.position.z;
        Wait(1);
        Assert.Equal(z, Player.Instance.transform.position.z);
        // Try again from the pause menu restores timeScale 1, and the player moves forward again.
        Click("GameStateInGame.OnTryAgain");
        Wait(0.5f);
        Assert.Equal(1f, Time.timeScale);
        Assert.True(Player.Instance.transform.position.z > z);
    }
}
