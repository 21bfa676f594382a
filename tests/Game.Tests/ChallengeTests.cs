// The challenge modes played from the ready screen to their complete and fail screens.
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test drives the game through the GameTest helpers and then checks the screens, saved prefs
/// and game state that a challenge mode leaves behind.
/// </summary>
public class ChallengeTests : GameTest
{
    /// <summary>
    /// xUnit builds a new instance for every test, so this prefs value is set again before each
    /// test, after the GameTest constructor has run.
    /// </summary>
    public ChallengeTests() => PlayerPrefs.SetInt("SHOW_TUTORIAL", 1);

    static UI Ui => UI.Instance;

    /// <summary>Opens the challenge map, picks the stage of that button (1-based), confirms and starts it.</summary>
    static void PlayStage(int button)
    {
        Click("UIReady.OnChallenges");
        Wait(0.5f);
        // Buttons are indexed from 0, so stage n is button n - 1. Selecting it must open the start
        // popup, which is checked before confirming.
        Ui.challengeMap.buttons[button - 1].OnSelect();
        Assert.True(Ui.challengeMapStartPopup.gameObject.activeSelf);
        Click("UIPopupChallengeStart.OnYes");
        Wait(0.5f);
        Assert.True(Ui.challengeReady.gameObject.activeSelf);
        // After the start, the controller must report play; callers steer or wait from this point
        // on.
        Click("GameLogic.OnStart");
        Assert.True(GameController.Instance.IsPlaying());
    }

    /// <summary>A drag of 0.04 of the screen takes the ball off the centre lane: left onto green balls, right to an empty lane.</summary>
    static void SteerAside(float dx = -0.04f)
    {
        Wait(0.1f);
        // With the default dx the drag goes from 0.5 to 0.46, and with 0.04 it goes to 0.54. The
        // 0.05 waits leave frames between press, move and release.
        Press(0.5f); Wait(0.05f); Move(0.5f + dx); Wait(0.05f); Release();
    }

    [Fact]
    public void MapShowsLockedCurrentAndClearedStagesAndOpensTheStartPopup()
    {
        // LastChallengeStage 3 with CLASSIC_1 and CLASSIC_2 set gives two cleared stages, stage 3
        // current and stage 4 locked, which the states and the count of 2 below check.
        PlayerPrefs.SetInt("LastChallengeStage", 3);
        PlayerPrefs.SetInt("CLASSIC_1", 1);
        PlayerPrefs.SetInt("CLASSIC_2", 1);
        ToReadyScreen();
        Click("UIReady.OnChallenges");
        Wait(0.5f);
        var map = Ui.challengeMap;
        Assert.True(map.gameObject.activeSelf);
        Assert.Equal(new[] { ChallengeState.CLEAR, ChallengeState.CLEAR, ChallengeState.CURRENT, ChallengeState.LOCKED },
            new[] { map.buttons[0].state, map.buttons[1].state, map.buttons[2].state, map.buttons[3].state });
        Assert.Equal(ChallengeState.CURRENT, map.raceButtons[0].state);
        Assert.Equal(ChallengeState.LOCKED, map.raceButtons[2].state);
        Assert.Equal("2", map.curCount.text);

        // A locked stage opens the notice popup instead of the start popup, and that popup is
        // closed before the current stage is chosen.
        map.buttons[3].OnSelect();
        Assert.True(Ui.noticePopup.gameObject.activeSelf);
        Assert.False(Ui.challengeMapStartPopup.gameObject.activeSelf);
        Ui.noticePopup.OnYes();
        Wait(0.5f);
        map.buttons[2].OnSelect();
        Assert.Equal("Classic 3", Ui.challengeMapStartPopup.title.text);
        Click("UIPopupChallengeStart.OnYes");
        Wait(0.5f);
        // Confirming sets classic mode and stage 3, and shows the challenge ready screen in place
        // of the main ready one.
        Assert.Equal(GameMode.CLASSIC, GameLogic.gameMode);
        Assert.Equal(3, ClassicManager.Instance.curStageId);
        Assert.True(Ui.challengeReady.gameObject.activeSelf);
        Assert.False(Ui.ready.gameObject.activeSelf);
        NoErrors();
    }

    [Fact]
    public void ClassicReachingTheTargetCompletesSavesTheClearAndAdvancesTheMap()
    {
        ToReadyScreen();
        PlayStage(1);
        // Five seconds of play with no steering must complete the stage with at least 20 points.
        // The clear saves CLASSIC_1 and moves LastChallengeStage from 1 to 2.
        Wait(5);
        Assert.True(Ui.challengeComplete.gameObject.activeSelf);
        Assert.True(GameInfo.Instance.Score >= 20);
        Assert.Equal(1, PlayerPrefs.GetInt("CLASSIC_1"));
        Assert.Equal(2, GameInfo.Instance.LastChallengeStage);
        // Going to the main screen reopens the map, where stage 1 now shows as cleared and stage 2
        // as current.
        Click("GameLogic.OnGoMain");
        Wait(5);
        Assert.True(Ui.ready.gameObject.activeSelf);
        Assert.True(Ui.challengeMap.gameObject.activeSelf);
        Assert.Equal(ChallengeState.CLEAR, Ui.challengeMap.buttons[0].state);
        Assert.True(Ui.challengeMap.buttons[0].imgCleared.activeSelf);
        Assert.Equal(ChallengeState.CURRENT, Ui.challengeMap.buttons[1].state);
        NoErrors();
    }

    [Fact]
    public void ClassicDeathOpensTheFailScreenAndHomeReturnsToTheMap()
    {
        ToReadyScreen();
        PlayStage(1);
        // Steering left off the centre lane ends the run; the fail leaves CLASSIC_1 at 0 and
        // LastChallengeStage at 1.
        SteerAside();
        Wait(3);
        Assert.False(Player.Instance.IsLive);
        Assert.True(Ui.challengeFail.gameObject.activeSelf);
        Assert.False(Ui.challengeComplete.gameObject.activeSelf);
        Assert.Equal(0, PlayerPrefs.GetInt("CLASSIC_1"));
        Click("GameLogic.OnGoMain");
        Wait(3);
        Assert.True(Ui.ready.gameObject.activeSelf);
        Assert.True(Ui.challengeMap.gameObject.activeSelf);
        Assert.Equal(1, GameInfo.Instance.LastChallengeStage);
        NoErrors();
    }

    [Fact]
    public void ClassicTimedStageFailsWhenTheTimeRunsOut()
    {
        PlayerPrefs.SetInt("LastChallengeStage", 3);
        ToReadyScreen();
        PlayStage(3);
        // Steering right to the empty lane keeps the player alive without scoring, so only the
        // timer can end this stage.
        SteerAside(0.04f);
        // About 19.7 seconds after the start (0.2 in the drag, then 19.5) the counter must read
        // 10; the further 13 seconds run it out.
        Wait(19.5f);
        Assert.Equal("10", Ui.ingame.challengeSec.text);
        Assert.True(Player.Instance.IsLive);
        Wait(13);
        Assert.Equal(0, GameInfo.Instance.Score);
        Assert.True(Ui.challengeFail.gameObject.activeSelf);
        Assert.Equal("游戏结束", Ui.challengeFail.textFail.text);
        Assert.Equal(0, PlayerPrefs.GetInt("CLASSIC_3"));
        NoErrors();
    }

    [Fact]
    public void SpeedScoresLapsAtTheGoalLineWithinTheTime()
    {
        // Stage numbers map to prefs keys in blocks, as the saves in these tests show: stage 1 is
        // CLASSIC_1, 16 is SPEED_1, 31 is WORD_1 and 46 is TWOTRACK_1.
        PlayerPrefs.SetInt("LastChallengeStage", 16);
        ToReadyScreen();
        PlayStage(16);
        Assert.Equal(GameMode.SPEED, GameLogic.gameMode);
        // At 1.5 seconds no lap has scored yet, and the countdown has already dropped below 35.
        Wait(1.5f);
        Assert.Equal(0, GameInfo.Instance.Score);
        Assert.True(int.Parse(Ui.ingame.speedSec.text) < 35);
        Wait(5);
        Assert.True(Ui.challengeComplete.gameObject.activeSelf);
        // Completion comes with Player.Track at 2 or more, and moves LastChallengeStage from 16 to
        // 17.
        Assert.True(Player.Instance.Track >= 2);
        Assert.Equal(1, PlayerPrefs.GetInt("SPEED_1"));
        Assert.Equal(17, GameInfo.Instance.LastChallengeStage);
        NoErrors();
    }

    [Fact]
    public void SpeedDeathOpensTheFailScreen()
    {
        PlayerPrefs.SetInt("LastChallengeStage", 16);
        ToReadyScreen();
        PlayStage(16);
        SteerAside();
        Wait(3);
        Assert.True(Ui.challengeFail.gameObject.activeSelf);
        // The speed fail screen must show textPlusSec; the classic fail tests do not check it.
        Assert.True(Ui.challengeFail.textPlusSec.gameObject.activeSelf);
        Assert.Equal(0, PlayerPrefs.GetInt("SPEED_1"));
        Click("GameLogic.OnGoMain");
        Wait(3);
        Assert.Equal("Speed 16", Ui.challengeMapStartPopup.title.text);   // the map reopens the popup of the stage's button
        NoErrors();
    }

    [Fact]
    public void WordGatheringEveryLetterCompletesTheStage()
    {
        PlayerPrefs.SetInt("LastChallengeStage", 31);
        ToReadyScreen();
        PlayStage(31);
        // Before any letter is gathered the word is plain text. After seven seconds, each letter
        // is wrapped in the same colour tag.
        Assert.Equal("RED", Ui.ingame.wordText.text);
        Wait(7);
        Assert.Equal("<color='#4D4D4DFF'>R</color><color='#4D4D4DFF'>E</color><color='#4D4D4DFF'>D</color>", Ui.ingame.wordText.text);
        Assert.True(Ui.challengeComplete.gameObject.activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("WORD_1"));
        Assert.Equal(32, GameInfo.Instance.LastChallengeStage);

        // The next word stage takes the same pooled letters back and spells its own word.
        Click("GameLogic.OnGoMain");
        Wait(5);
        PlayStage(32);
        Assert.Equal("BALL", Ui.ingame.wordText.text);
        Wait(10);
        Assert.True(Ui.challengeComplete.gameObject.activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("WORD_2"));
        NoErrors();
    }

    [Fact]
    public void TwoTrackPassingThePiecesCompletesAndReturnsToTheMap()
    {
        PlayerPrefs.SetInt("LastChallengeStage", 46);
        ToReadyScreen();
        PlayStage(46);
        Assert.Equal(GameMode.TWOTRACK, GameLogic.gameMode);
        // Eight seconds in, the player is past more than two pieces and the clear is saved. Four
        // seconds later the game is back in endless mode with the map open.
        Wait(8);
        Assert.True(Player.Instance.Track > 2);
        Assert.Equal(1, PlayerPrefs.GetInt("TWOTRACK_1"));
        Assert.Equal(47, GameInfo.Instance.LastChallengeStage);
        Wait(4);
        Assert.Equal(GameMode.ENDLESS, GameLogic.gameMode);
        Assert.True(Ui.challengeMap.gameObject.activeSelf);
        NoErrors();
    }

    /// <summary>
    /// Opens the race from the ready screen, optionally goes back to the map and in again, checks
    /// race mode with three AI racers and starts the race.
    /// </summary>
    static void StartRace(bool againFromTheMap = false)
    {
        Click("UIReady.OnRace");
        Wait(0.5f);
        if (againFromTheMap)
        {
            // Back to the map from the race's ready screen, and the race again from there: it is built once.
            int maps = Engine.FindAll(typeof(Map), false).Count();
            Click("UIChallengeReady.OnChallenge");
            Wait(0.5f);
            Click("UIChallengeMap.OnRace");
            Wait(0.5f);
            Assert.Equal(maps, Engine.FindAll(typeof(Map), false).Count());
        }
        Assert.Equal(GameMode.RACE, GameLogic.gameMode);
        Assert.Equal(3, RaceManager.Instance.aiList.Count);
        Click("GameLogic.OnStart");
    }

    [Fact]
    public void RaceWonAtTheGoalLineCompletesAndGoesOnToTheNextTrack()
    {
        ToReadyScreen();
        StartRace(againFromTheMap: true);
        Wait(1);                                               // the AI racers leave their start lanes (2 aside) for the row of balls
        // InRange is inclusive, so a racer sitting exactly on an outer lane at -1.2 or 1.2 still
        // passes.
        Assert.All(RaceManager.Instance.aiList, a => Assert.InRange(a.ball.transform.localPosition.x, -1.2f, 1.2f));
        Wait(17);
        // Winning at the goal saves RACE_1 and sets RACE_LAST_STAGE to 2, the next track.
        Assert.Equal(1, Player.Instance.Rank);
        Assert.True(Ui.challengeComplete.panelRaceComplete.activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("RACE_1"));
        Assert.Equal(2, PlayerPrefs.GetInt("RACE_LAST_STAGE"));
        Wait(2);                                               // boosts taken before the goal don't outlast the stop
        // The player joins the AI list in one sequence, and every follow speed must be exactly 0
        // two seconds after the finish.
        Assert.All(RaceManager.Instance.aiList.Append<Player>(Player.Instance), p => Assert.Equal(0f, p.spline.followSpeed));
        // The next stage returns to the race ready screen with stage 2 and its track label.
        Click("RaceManager.OnNextStage");
        Wait(2);
        Assert.Equal(GameMode.RACE, GameLogic.gameMode);
        Assert.Equal(2, RaceManager.Instance.curStageId);
        Assert.Equal("轨道 2", Ui.challengeReady.raceTrack.text);
        NoErrors();
    }

    [Fact]
    public void RaceLostAtTheGoalLineFailsAndCanBeRetriedOrSkipped()
    {
        ToReadyScreen();
        StartRace();
        SteerAside();
        Wait(19);
        // Steering left off the centre drops the player to last of the four racers.
        Assert.Equal(4, Player.Instance.Rank);
        Assert.True(Ui.challengeFail.gameObject.activeSelf);
        Assert.Equal("4", Ui.challengeFail.textRaceRank.text);
        Assert.Equal(2, GameInfo.Instance.Coin);               // a side-lane coin before the first and the last pad; those the AI racers took are theirs
        // Tapping past the fail screen opens the complete screen's fail panel together with the
        // skip option.
        Click("GameLogic.OnTapToContinue");
        Assert.True(Ui.challengeComplete.panelRaceFailOnComplete.activeSelf);
        Assert.True(Ui.challengeComplete.raceSkipTrack.activeSelf);
        // Trying again keeps stage 1 and leaves RACE_1 unsaved.
        Click("RaceManager.OnTryAgain");
        Wait(2);
        Assert.Equal(1, RaceManager.Instance.curStageId);
        Assert.True(Ui.challengeReady.gameObject.activeSelf);
        Assert.Equal(0, PlayerPrefs.GetInt("RACE_1"));

        // Riding the centre against an AI that always takes the pads and one that never does: each AI is in a lane as it
        // meets a row of pads (2.5 before the row), the first takes as many pads as the player and, starting ahead, wins.
        var ais = RaceManager.Instance.aiList;
        (ais[0].collectDashRate, ais[1].collectDashRate) = (1, 0);
        Click("GameLogic.OnStart");
        var racers = ais.Prepend<Player>(Player.Instance).ToList();
        // Each Dash gives its own entry, so passed grows once for every entry whose z the player
        // crosses, and the count below expects 8.
        var rows = Engine.FindAll(typeof(Dash), false).Select(d => d.transform.position.z - 2.5f).ToList();
        int length = RaceManager.Instance.GetStageListLength(), passed = 0;
        var pads = new int[4];
        var cool = new float[4];
        // The loop steps a 60th of a second at a time until the player's race progress reaches the
        // stage length, comparing each racer's z before and after every step.
        while (Player.Instance.GetCurrentRaceProgress() < length)
        {
            var z = racers.Select(p => p.sphere.transform.position.z).ToArray();
            Wait(1 / 60f);
            for (int i = 0; i < 4; i++)
            {
                var p = racers[i];
                // A frame in which DashCoolTime is lower than on the frame before counts as one
                // pad taken, but only while that racer is short of the stage length.
                if (p.DashCoolTime < cool[i] && p.GetCurrentRaceProgress() < length) pads[i]++;
                cool[i] = p.DashCoolTime;
                // For each row crossed in this step, the player's crossing is counted, and each AI
                // must be within 0.01 of one of the three lanes.
                foreach (var row in rows.Where(r => z[i] < r && p.sphere.transform.position.z >= r))
                    if (i == 0) passed++;
                    else Assert.Contains(new[] { -1.2f, 0, 1.2f }, lane => System.Math.Abs(p.ball.transform.localPosition.x - lane) < 0.01f);
            }
        }
        // The player and the always-taking AI take a pad at every crossing, and the never-taking
        // AI takes none. The player finishes second.
        Assert.Equal(8, passed);
        Assert.Equal(new[] { passed, passed, 0 }, pads.Take(3));
        Assert.Equal(2, Player.Instance.Rank);
        Wait(1);
        Click("GameLogic.OnTapToContinue");
        // Skipping the track after a fail still saves RACE_1, moves RACE_LAST_STAGE to 2 and then
        // opens stage 2.
        Click("RaceManager.OnSkipTrack");
        Assert.Equal(1, PlayerPrefs.GetInt("RACE_1"));
        Assert.Equal(2, PlayerPrefs.GetInt("RACE_LAST_STAGE"));
        Wait(2);
        Assert.Equal(2, RaceManager.Instance.curStageId);
        NoErrors();
    }

    [Fact]
    public void StageModePassingAStageAdvancesAndKeepsTheScoreThenDeathFails()
    {
        ToReadyScreen();
        // StartMission followed by GameStateReady.End begins a stage-mode run. Eight seconds of
        // play pass stage 1, which raises LastStageId to 2 and saves a positive StageModeScore.
        Click("StageModeManager.StartMission");
        Click("GameStateReady.End");
        Assert.True(GameController.Instance.IsPlaying());
        Wait(8);
        Assert.Equal(2, StageModeManager.Instance.LastStageId);
        int score = PlayerPrefs.GetInt("StageModeScore");
        Assert.True(score > 0);
        Wait(4);
        Assert.Equal(GameMode.ENDLESS, GameLogic.gameMode);

        // The next stage waits for the tap to start, with the score kept.
        Click("StageModeManager.StartMission");
        Click("GameStateReady.End");
        // The second stage waits on the tap-to-start panel with the player on Track 0 until
        // OnStart, and the score carried over must equal the saved value.
        Assert.True(Ui.ingame.panelTapToStart.activeSelf);
        Wait(1);
        Assert.Equal(0, Player.Instance.Track);
        Click("StageModeManager.OnStart");
        Assert.Equal(score, (int)GameInfo.Instance.Score);
        SteerAside();
        Wait(3);
        // Death on stage 2 shows the stage-mode fail panel with its level, resets StageModeScore
        // to 0 and keeps LastStageId at 2.
        Assert.True(Ui.challengeFail.panelStageMode.activeSelf);
        Assert.Equal("等级 2", Ui.challengeFail.textStageModeLevel.text);
        Assert.Equal(0, PlayerPrefs.GetInt("StageModeScore"));
        Assert.Equal(2, StageModeManager.Instance.LastStageId);
        NoErrors();
    }
}
