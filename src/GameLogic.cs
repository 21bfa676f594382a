/*
 * Routes game events to the manager of the active mode, chosen by the static gameMode, so the
 * player and UI code need not know which mode is running. ENDLESS is handled here by generating
 * new road whenever the spline ends. CLASSIC, SPEED, RACE, WORD, TWOTRACK and STAGEMODE each
 * forward to their own manager singleton. ChallengeInfo is the base type those managers return to
 * describe a stage. The challenge-map flow reads the current stage button, starts that mission and
 * shows the ready screen with the stage description.
 */
using UnityEngine;
using Dreamteck.Splines;

/// <summary>
/// Base stage description. Every member returns an empty string or false unless a mode's subclass
/// overrides it, so callers get no text for members a mode does not use.
/// </summary>
public class ChallengeInfo
{
    // For all mode
    public virtual string GetDesc()
    {
        return "";
    }

    // For Classic, Speed, Word
    public virtual string GetTitle()
    {
        return "";
    }

    // For race
    public virtual string GetTitle(int number)
    {
        return "";
    }

    // For Word
    public virtual string GetSubTitle()
    {
        return "";
    }

    // MASTER MODE
    public virtual bool IsCleared()
    {
        return false;
    }
}

public class GameLogic : MonoSingleton<GameLogic>
{
    /// <summary>
    /// Static, shared by every dispatcher here and read by GameInfo. Set it before calling them,
    /// because a mode with no case in a switch is silently skipped.
    /// </summary>
    public static GameMode gameMode;

    public void SetOnEndReached()
    {
        switch (gameMode)
        {
            case GameMode.ENDLESS: OnEndReachedOnEndless(); break;
            case GameMode.CLASSIC: ClassicManager.Instance.OnEndReached(); break;
            case GameMode.SPEED: SpeedManager.Instance.OnEndReached(); break;
            case GameMode.RACE: RaceManager.Instance.OnEndReached(); break;
            case GameMode.WORD: WordManager.Instance.OnEndReached(); break;
            case GameMode.TWOTRACK: TwoTrackManager.Instance.OnEndReached(); break;
            case GameMode.STAGEMODE: StageModeManager.Instance.OnEndReached(); break;
        }
    }

    public void SetSpeed()
    {
        switch (gameMode)
        {
            case GameMode.ENDLESS: SetSpeedOnEndless(); break;
            case GameMode.CLASSIC: ClassicManager.Instance.SetSpeed(); break;
            // SPEED, RACE and WORD clear the player's speed-up sequence before their manager sets
            // the speed; the other modes leave it running.
            case GameMode.SPEED:
                Player.Instance.ClearSpeedUpSeq();
                SpeedManager.Instance.SetSpeed(); break;
            case GameMode.RACE:
                Player.Instance.ClearSpeedUpSeq();
                RaceManager.Instance.SetSpeed(); break;
            case GameMode.WORD:
                Player.Instance.ClearSpeedUpSeq();
                WordManager.Instance.SetSpeed(); break;
            case GameMode.TWOTRACK: TwoTrackManager.Instance.SetSpeed(); break;
            case GameMode.STAGEMODE: StageModeManager.Instance.SetSpeed(); break;
        }
    }

    public void Dead(bool bShowPlayerSplash)
    {
        switch (gameMode)
        {
            // Every mode kills the player. CLASSIC, SPEED, WORD and TWOTRACK also record the
            // failed stage in UIChallenge.prevStageId, while RACE and STAGEMODE notify their
            // manager instead.
            case GameMode.ENDLESS: Player.Instance.Dead(bShowPlayerSplash); break;
            case GameMode.CLASSIC:
                Player.Instance.Dead(bShowPlayerSplash);
                UIChallenge.prevStageId = ClassicManager.Instance.curStageId;
                break;
            case GameMode.SPEED:
                Player.Instance.Dead(bShowPlayerSplash);
                UIChallenge.prevStageId = SpeedManager.Instance.curStageId;
                break;
            case GameMode.RACE:
                Player.Instance.Dead(bShowPlayerSplash);
                RaceManager.Instance.OnDead();
                break;
            case GameMode.WORD:
                Player.Instance.Dead(bShowPlayerSplash);
                UIChallenge.prevStageId = WordManager.Instance.curStageId;
                break;
            case GameMode.TWOTRACK:
                Player.Instance.Dead(bShowPlayerSplash);
                UIChallenge.prevStageId = TwoTrackManager.Instance.curStageId;
                break;
            case GameMode.STAGEMODE:
                Player.Instance.Dead(bShowPlayerSplash);
                StageModeManager.Instance.OnDead();
                break;
        }
    }

    public void CheckSuccess()
    {
        // ENDLESS has no success check, so nothing happens for it.
        switch (gameMode)
        {
            case GameMode.CLASSIC: ClassicManager.Instance.CheckSuccess(); break;
            case GameMode.SPEED: SpeedManager.Instance.CheckSuccess(); break;
            case GameMode.RACE: RaceManager.Instance.CheckSuccess(); break;
            case GameMode.WORD: WordManager.Instance.CheckSuccess(); break;
            case GameMode.TWOTRACK: TwoTrackManager.Instance.CheckSuccess(); break;
            case GameMode.STAGEMODE: StageModeManager.Instance.CheckSuccess(); break;
        }
    }

    #region Endless
    /// <summary>
    /// Each call attaches another handler to the player's spline. The handler acts only while Track
    /// is 0: it generates one more map and moves the spline onto it, restarts at position 0 and
    /// levels the player up. It then updates the track display and sets the minimap if the new map
    /// has a Map component.
    /// </summary>
    public void OnEndReachedOnEndless()
    {
        // spline 끊김을 해결하기 위해서 무조건 다시 해줌
        Player.Instance.spline.onEndReached += () =>
        {
            if (Player.Instance.Track == 0)
            {
                dcUtil.Log("spline.onEndReached");

                StageManager.Instance.Generate(1, 0f);
                Player.Instance.spline.computer = StageManager.Instance.GetNextMap();
                Player.Instance.spline.Restart(0);   // End에 딱 떨어지면 체크가 이루어지지 않아서 onEndReached가 호출되지 않음
                Player.Instance.LevelUp();
                UI.Instance.ingame.ShowTrack();

                Map map = Player.Instance.spline.computer.GetComponent<Map>();
                if (map)
                {
                    map.SetMiniMap();
                }
            }
        };
    }

    public void SetSpeedOnEndless()
    {
        // A run that has not used continue gets the normal speed; after a continue SetCurrentSpeed
        // is used instead.
        if (!Player.Instance.UsedContinue)
        {
            Player.Instance.SetNormalSpeed();
        }
        else
        {
            Player.Instance.SetCurrentSpeed();
        }
    }
    #endregion

    public ChallengeInfo GetInfo(GameMode mode, int id)
    {
        // Returns null for ENDLESS and STAGEMODE, so callers that pass those modes must handle
        // null.
        switch (mode)
        {
            case GameMode.CLASSIC:  return ClassicManager.Instance.GetInfo(id);
            case GameMode.SPEED:    return SpeedManager.Instance.GetInfo(id);
            case GameMode.RACE:     return RaceManager.Instance.GetInfo(id);
            case GameMode.WORD:     return WordManager.Instance.GetInfo(id);
            case GameMode.TWOTRACK: return TwoTrackManager.Instance.GetInfo(id);
            default: return null;
        }
    }

    public void StartMission(GameMode mode, int id)
    {
        switch (mode)
        {
            case GameMode.CLASSIC: ClassicManager.Instance.StartMission(id); break;
            case GameMode.SPEED: SpeedManager.Instance.StartMission(id); break;
            case GameMode.RACE: RaceManager.Instance.StartMission(id); break;
            case GameMode.WORD: WordManager.Instance.StartMission(id); break;
            case GameMode.TWOTRACK: TwoTrackManager.Instance.StartMission(id); break;
        }
    }

    public void LoadCurrentMission()
    {
        // Starts the mission for the stage button the challenge map marks as current. It then
        // copies LastChallengeStage into StageManager, where the challenge analytics events read
        // it.
        UIChallengeMapButton button = UI.Instance.challengeMap.GetCurrentStageButton();
        GameMode mode = button.mode;
        int id = button.stageNumber;
        ChallengeInfo info = GameLogic.Instance.GetInfo(mode, id);

        GameLogic.Instance.StartMission(mode, id);

        StageManager.Instance.challengeLastStage = GameInfo.Instance.LastChallengeStage;
    }

    public void StartCurrentMission()
    {
        UIChallengeMapButton button = UI.Instance.challengeMap.GetCurrentStageButton();
        GameMode mode = button.mode;
        int id = button.stageNumber;
        // info comes from GetInfo and is used without a null check, so the current button's mode
        // must be one that GetInfo handles.
        ChallengeInfo info = GameLogic.Instance.GetInfo(mode, id);

        UI.Instance.ready.gameObject.SetActive(false);
        // WORD shows its subtitle together with the description; every other mode shows only the
        // description.
        if (mode != GameMode.WORD)
        {
            UI.Instance.challengeReady.Show(info.GetDesc());
        }
        else
        {
            UI.Instance.challengeReady.ShowWordInfo(info.GetSubTitle(), info.GetDesc());
        }
    }

    public void OnStart()
    {
        switch (gameMode)
        {
            case GameMode.CLASSIC: ClassicManager.Instance.OnStart(); break;
            case GameMode.SPEED: SpeedManager.Instance.OnStart(); break;
            case GameMode.RACE: RaceManager.Instance.OnStart(); break;
            case GameMode.WORD: WordManager.Instance.OnStart(); break;
            case GameMode.TWOTRACK: TwoTrackManager.Instance.OnStart(); break;
        }
    }

    public void OnTapToContinue()       // 부활 버튼이 눌렸을 때
    {
        dcUtil.Log("GameLogic.OnTapToContinue--" + gameMode);
        switch (gameMode)
        {
            case GameMode.ENDLESS: break;       // 자동으로 부활되므로 버튼 없음
            case GameMode.RACE: RaceManager.Instance.OnTapToContinue(); break;
            default: OnGoMain(); break;        // 부활 없으면 다른 모드랑 같음
        }
    }

    public void OnGoMain()          // Go to Main 버튼이 눌렸을 때, Home 등은 모두 이 메서드로 호출
    {
        switch (gameMode)
        {
            case GameMode.CLASSIC: ClassicManager.Instance.OnGoMain(); break;
            case GameMode.SPEED: SpeedManager.Instance.OnGoMain(); break;
            case GameMode.RACE: RaceManager.Instance.OnGoMain(); break;
            case GameMode.WORD: WordManager.Instance.OnGoMain(); break;
            case GameMode.TWOTRACK: TwoTrackManager.Instance.OnGoMain(); break;
            case GameMode.STAGEMODE: StageModeManager.Instance.OnGoMain(); break;
        }
    }

    public int GetTableCount(GameMode mode)
    {
        // Modes without a case, including ENDLESS, return 0 here and in GetClearCount.
        switch (mode)
        {
            case GameMode.CLASSIC: return ClassicManager.Instance.GetTableCount();
            case GameMode.SPEED: return SpeedManager.Instance.GetTableCount();
            case GameMode.RACE: return RaceManager.Instance.GetTableCount();
            case GameMode.WORD: return WordManager.Instance.GetTableCount();
            case GameMode.TWOTRACK: return TwoTrackManager.Instance.GetTableCount();
            case GameMode.STAGEMODE: return StageModeManager.Instance.GetTableCount();
        }
        return 0;
    }

    public int GetClearCount(GameMode mode)
    {
        switch (mode)
        {
            case GameMode.CLASSIC: return ClassicManager.Instance.GetClearCount();
            case GameMode.SPEED: return SpeedManager.Instance.GetClearCount();
            case GameMode.RACE: return RaceManager.Instance.GetClearCount();
            case GameMode.WORD: return WordManager.Instance.GetClearCount();
            case GameMode.TWOTRACK: return TwoTrackManager.Instance.GetClearCount();
            case GameMode.STAGEMODE: return StageModeManager.Instance.GetClearCount();
        }
        return 0;
    }

    public int GetChallengeTableCount()
    {
        // Challenge totals count only CLASSIC, SPEED and WORD; RACE, TWOTRACK and STAGEMODE are
        // left out.
        return ClassicManager.Instance.GetTableCount() + SpeedManager.Instance.GetTableCount() + WordManager.Instance.GetTableCount();
    }

    public int GetChallengeClearCount()
    {
        return ClassicManager.Instance.GetClearCount() + SpeedManager.Instance.GetClearCount() + WordManager.Instance.GetClearCount();
    }

    public bool HasNewChallenge()
    {
        // True if any of those three managers reports a new stage, stopping at the first true.
        return ClassicManager.Instance.HasNewStage() || SpeedManager.Instance.HasNewStage() || WordManager.Instance.HasNewStage();
    }

    public float GetRoadWidth()
    {
        // RACE and TWOTRACK use fixed widths of 3.5 and 1.1; every other mode takes the width from
        // Player.
        switch(gameMode)
        {
            case GameMode.RACE: return 3.5f;
            case GameMode.TWOTRACK: return 1.1f;
        }

        return Player.GetRoadWidth();
    }
}
