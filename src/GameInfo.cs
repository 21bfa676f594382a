/*
 * Holds the player's saved progress and settings, the current run's score, analytics logging, a
 * popup stack and purchase handling in one singleton. Most properties read and write PlayerPrefs
 * on every access, so their values survive restarts with no separate save step. Score, BestScore
 * and the new-best flags live only in memory, and Start loads the bests into them. During an
 * endless run IncreaseScore compares the score with the best, average and previous scores to
 * schedule staggered messages. UpdateBestScore then ends the run by saving a new best, adding the
 * score to the average history and recording it as previous.
 */
using UnityEngine;
using Facebook.Unity;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class GameInfo : MonoSingleton<GameInfo>
{
	public bool dontLoadMap = false;
	
    /// <summary>
    /// Keys under which game statistics are stored in PlayerPrefs and passed to IncreaseGameStat
    /// and GetAchieveGameStat; STAT_PLAYDAYSTIMESTAMP instead holds the date string of the last
    /// counted play day.
    /// </summary>
    public const string STAT_REACHPOINT     = "REACHPOINT";
    public const string STAT_PLAYGAMES      = "PLAYGAMES";
    public const string STAT_CLEARCLASSIC   = "CLEARCLASSIC";
    public const string STAT_PLAYDAYS       = "PLAYDAYS";
    public const string STAT_PLAYDAYSTIMESTAMP      = "PLAYDAYS_TIMESTAMP";
    public const string STAT_USEREVIVE      = "USEREVIVE";
    public const string STAT_UNLOCKSKIN     = "UNLOCKSKIN";
    public const string STAT_CLEARSPEED     = "CLEARSPEED";

	public static bool ShowBanner = true;

    /// <summary>
    /// Saved counters go straight to PlayerPrefs, so every get and set touches storage, and a
    /// missing key reads as 0.
    /// </summary>
    public int Star
    {
        get { return PlayerPrefs.GetInt("Star", 0); }
        set { PlayerPrefs.SetInt("Star", value); }
    }

    public int ReviveLife
    {
        get { return PlayerPrefs.GetInt("ReviveLife", 0); }
        set {
			PlayerPrefs.SetInt("ReviveLife", value);
		}
    }

    public int Coin
    {
        get { return PlayerPrefs.GetInt("Coin", 0); }
        set { 
			PlayerPrefs.SetInt("Coin", value);
		}
    }

    /// <summary>
    /// These values are not saved. BestScore and BestTrack are loaded from PlayerPrefs in Start and
    /// written back only when a run beats them.
    /// </summary>
    public static int PlayCount { get; set; }
    public static int TryChallengeCounter { get; set; }
    public float Score { get; set; }
    public int BestScore { get; set; }
    public bool NewBest { get; set; }

    public int BestTrack { get; set; }
    public bool NewBestTrack { get; set; }

    /// <summary>
    /// Score of the last finished run. UpdateBestScore writes it only after its comparisons, so
    /// while a run is in progress IncreaseScore compares against the run before.
    /// </summary>
    public int PreviousScore
    {
        get { return PlayerPrefs.GetInt("PreviousScore", 0); }
        set { PlayerPrefs.SetInt("PreviousScore", value); }
    }

    /// <summary>
    /// Count of scores pushed into the average history, which is also the highest suffix used in
    /// the AverageScore1..N keys.
    /// </summary>
    public int AverageScoreIndex
    {
        get { return PlayerPrefs.GetInt("AverageScoreIndex", 0); }
        set { PlayerPrefs.SetInt("AverageScoreIndex", value); }
    }
    /// <summary>
    /// In-memory mean set by CalcAverageScore; it stays 0 until at least two scores have been
    /// saved.
    /// </summary>
    public int AverageScore { get; set; }

    /// <summary>
    /// Defaults to 1 rather than 0 when nothing is saved.
    /// </summary>
    public int RaceLevel
    {
        get { return PlayerPrefs.GetInt("RaceLevel", 1); }
        set { PlayerPrefs.SetInt("RaceLevel", value); }
    }
    public int RacePlayCount
    {
        get { return PlayerPrefs.GetInt("RacePlayCount", 0); }
        set { PlayerPrefs.SetInt("RacePlayCount", value); }
    }

    public ArrayList popupList;

    /// <summary>
    /// Booleans are saved as 1 or 0; sound and vibration default to on, the no-ads purchase to off.
    /// </summary>
    public bool UseVibrate
    {
        get { return PlayerPrefs.GetInt("UseVibrate", 1) == 1; }
        set { PlayerPrefs.SetInt("UseVibrate", value ? 1 : 0); }
    }

    public bool UseSound
    {
        get { return PlayerPrefs.GetInt("UseSound", 1) == 1; }
        set { PlayerPrefs.SetInt("UseSound", value ? 1 : 0); }
    }

    public bool PurchaseNoAds
    {
        get { return PlayerPrefs.GetInt("PurchaseNoAds", 0) == 1; }
        set { PlayerPrefs.SetInt("PurchaseNoAds", value ? 1 : 0); }
    }

    public bool ForceAds { get; set; }
    public bool ForceNoAds { get; set; }

    public GameMode LastChallengeMode
    {
        // Stored as the enum's integer value, defaulting to CLASSIC.
        get { return (GameMode)PlayerPrefs.GetInt("LastChallengeMode", (int)GameMode.CLASSIC); }
        set { PlayerPrefs.SetInt("LastChallengeMode", (int)value); }
    }

    public int LastChallengeStage
    {
        get { return PlayerPrefs.GetInt("LastChallengeStage", 1); }
        set
        {

            // Clamps to the number of buttons on the challenge map, so UI.Instance.challengeMap
            // must exist whenever this is set. Example: with 50 buttons, setting 60 stores 50.
            if(value > UI.Instance.challengeMap.buttons.Length)
            {
                PlayerPrefs.SetInt("LastChallengeStage", UI.Instance.challengeMap.buttons.Length);
            }
            else
            {
                PlayerPrefs.SetInt("LastChallengeStage", value);
            }
        }
    }

    public int LastPlayedChallengeStage { get; set; }

    public bool IsGdprApplicable { get; set; }

	public static bool IsShowWheelOfFortune{ get; set;}

	public static bool bUseCoin { get; set;}	//cc : true--coin , false--ad

    public bool UseChallengeMap
    {
        get { return true; }
    }

    // Use this for initialization
    void Start()
    {
        // Loads the in-memory bests and clears the new-best flags, so a session starts with no
        // record pending.
        BestScore = PlayerPrefs.GetInt("BestScore", 0);
        NewBest = false;
        BestTrack = PlayerPrefs.GetInt("BestTrack", 0);
        NewBestTrack = false;

        // popupList is created here, so AddPopup and ClosePopup only work after Start has run.
        popupList = new ArrayList();
        ForceAds = false;
        ForceNoAds = false;
        IsGdprApplicable = false;

        // The average is computed once from saved history; later pushes do not refresh
        // AverageScore until CalcAverageScore runs again.
        CalcAverageScore();

		bUseCoin = true;

		TailManager.Instance.InitTablePriceForCoinMode ();

		MyDebug.Log("iap--GameInfo--Start开始补单");
		// Invoke finds the method by name and runs it 2 seconds later, which registers the
		// purchase callback.
		Invoke("AddPurchase", 2f);
    }

    public void UpdateBestScore()
    {   
        // The float score is truncated before the comparison, so 99.9 counts as 99.
        if ((int)Score > BestScore)
        {
            BestScore = (int)Score;
            PlayerPrefs.SetInt("BestScore", BestScore);
            NewBest = true;
        }

        // Every finished run goes into the average history first and becomes the previous score
        // only afterwards, so in-run comparisons always used the run before.
        PushAverageScore((int)Score);
        this.PreviousScore = (int)Score;
    }

    public void IncreaseScore(float score)
    {
        // Score accumulates in every mode, but the in-run messages below run only in ENDLESS.
        Score += score;
        if (GameLogic.gameMode == GameMode.ENDLESS)
        {
            // delay grows by 0.5 seconds per scheduled message, so messages follow one another.
            // Example: beating best, average and previous shows new best at 0 s, above average at
            // 0.5 s and above previous at 1.0 s.
            float delay = 0;
            // The new-best and rainbow messages exclude each other. With BestScore 100, a score of
            // 95 shows the rainbow and 101 shows new best. A BestScore of 0 suppresses both, so a
            // first run shows neither.
            if (BestScore > 0 && Score > BestScore)
            {
                Sequence UISeq = DOTween.Sequence();
                UISeq.AppendInterval(delay);
                UISeq.AppendCallback(() => {
                    UI.Instance.ingame.ShowNewBest();
                });

                delay += 0.5f;
            }
            else if (BestScore > 0 && Score > BestScore * 0.9f)
            {
                Sequence UISeq = DOTween.Sequence();
                UISeq.AppendInterval(delay);
                UISeq.AppendCallback(() => {
                    UI.Instance.ingame.ShowNewBestRainbow();
                });

                delay += 0.5f;
            }

            if (AverageScore > 0 && Score > AverageScore)
            {
                Sequence UISeq = DOTween.Sequence();
                UISeq.AppendInterval(delay);
                UISeq.AppendCallback(() => {
                    UI.Instance.ingame.ShowAboveAverage();
                });
                delay += 0.5f;
            }



            if (PreviousScore > 0 && Score > PreviousScore)
            {
                Sequence UISeq = DOTween.Sequence();
                UISeq.AppendInterval(delay);
                UISeq.AppendCallback(() => {
                    UI.Instance.ingame.ShowAbovePrevious();
                });
                delay += 0.5f;
            }

            UI.Instance.ready.CheckNewSkinIngame();
        }
    }

    public void UpdateBestTrack()
    {
        // Reads the track reached from Player and saves it only if it beats the stored best,
        // setting NewBestTrack.
        int _temp = Player.Instance.Track;
        if (_temp > BestTrack)
        {
            BestTrack = _temp;
            PlayerPrefs.SetInt("BestTrack", BestTrack);
            NewBestTrack = true;
        }
    }

    public void CalcAverageScore()
    {
        // With fewer than two saved scores, AverageScore keeps its current value.
        if (AverageScoreIndex < 2)
            return;

        int _temp = 0;
        // Sums keys AverageScore1 through AverageScoreN and uses integer division, so scores 10,
        // 20 and 35 give 65 / 3 = 21.
        for (int i = 0; i < AverageScoreIndex; i++)
        {
            _temp += PlayerPrefs.GetInt(string.Format("AverageScore{0}", i + 1), 0);
        }
        AverageScore = _temp / AverageScoreIndex;
    }

    public void PushAverageScore(int score)
    {
        // Writes to the next 1-based key before raising the count. With an index of 2 the score
        // goes to AverageScore3 and the index becomes 3. The history is never trimmed.
        PlayerPrefs.SetInt(string.Format("AverageScore{0}", AverageScoreIndex + 1), score);
        AverageScoreIndex++;
    }

    public void UpdateLastChallengeStage(int stageId)
    {
        // Only moves the stage forward; a lower stageId changes nothing, and the property setter
        // still clamps to the map size.
        if (LastChallengeStage < stageId)
            LastChallengeStage = stageId;
    }

    #region Custom Log Event
    public static void LogEvent(string name)
    {
        // Every event goes to dcUtil. The Facebook app event is sent only once the SDK is
        // initialized, and it carries the app version as Description.
        dcUtil.Log(name);
        if (FB.IsInitialized)
        {
            Dictionary<string, object> dic = new Dictionary<string, object>();
            dic["Description"] = Application.version;
            FB.LogAppEvent(name, parameters: dic);
        }
    }

    public static void LogEventGetPoint(int point)
    {
        // Buckets a point total into a range for the event name. Below 300, the first pair of
        // adjacent slots that encloses the value wins: 45 gives POINT_00040_00060, a boundary such
        // as 40 falls into 20 to 40, and values under 20 keep 0 to 20. From 300 up the ranges are
        // whole hundreds, so 550 gives POINT_00500_00600.
        int[] slotArr = { 20, 40, 60, 80, 100 ,120,150,200,250,300 };
        int lowHit = 0;
        int highHit = slotArr[0];
        if (point < 300)
        {
            for (int i = 0; i < slotArr.Length - 1; i++)
            {
                if (slotArr[i] <= point && slotArr[i + 1] >= point)
                {
                    lowHit = slotArr[i];
                    highHit = slotArr[i + 1];
                    break;
                }

            }
            if (point > slotArr[(slotArr.Length - 1)])
            {
                lowHit = slotArr[(slotArr.Length - 1)];
                highHit = 0;
            }
        }
        else
        {
            lowHit = (point / 100) * 100;
            highHit = lowHit + 100;
        }

        LogEvent(string.Format("POINT_{0:D5}_{1:D5}", lowHit, highHit));
    }

    public static void LogEventRoadScore(int score)
    {
        // Zero-padded to four digits, so 7 becomes ROAD_0007; the same score is also sent to
        // GameAnalytics as a completed ENDLESS progression.
        LogEvent(string.Format("ROAD_{0:D4}", score));

        //GameAnalytics
        GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Complete, string.Format("ENDLESS_{0}", score));
    }

    public static void LogEventRevive(int track)
    {
        LogEvent(string.Format("REVIVE_ROAD{0:D4}", track));
    }

	public static void LogEventRevive(){
		LogEvent(string.Format("REVIVE"));
	}
    public static void LogEventChallengeBegin(string modeName, int stageId)
    {
        // The event name pads the passed stageId to three digits. The GameAnalytics progression
        // uses StageManager's challengeLastStage instead, which LoadCurrentMission sets from
        // LastChallengeStage.
        LogEvent(string.Format("{0}_{1:D3}_BEGIN", modeName, stageId));

        //GameAnalytics
        dcUtil.Log(string.Format("CHALLENGE_{0}", MonoSingleton<StageManager>.Instance.challengeLastStage));
        GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Start, string.Format("CHALLENGE_{0}", MonoSingleton<StageManager>.Instance.challengeLastStage));
    }

    public static void LogEventChallengeComplete(string modeName, int stageId)
    {
        LogEvent(string.Format("{0}_{1:D3}_COMPLETE", modeName, stageId));

        //GameAnalytics
        GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Complete, string.Format("CHALLENGE_{0}", MonoSingleton<StageManager>.Instance.challengeLastStage));
    }

    public static void LogEventChallengeFail(string modeName, int stageId)
    {
        LogEvent(string.Format("{0}_{1:D3}_FAIL", modeName, stageId));

        //GameAnalytics
        GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Fail, string.Format("CHALLENGE_{0}", MonoSingleton<StageManager>.Instance.challengeLastStage));
    }

    public static void LogEventChallengeRevive(string modeName, int stageId)
    {
        LogEvent(string.Format("{0}_{1:D3}_REVIVE", modeName, stageId));
    }

    public static void LogEventRaceSkip(int stageId)
    {
        LogEvent(string.Format("RACE_SKIP_{0:D3}", stageId));
    }

    public static void LogEventUseSkin()
    {
        // Players in the named cohort report the skin number and name as a design event; everyone
        // else reports only the skin id.
        if(DalmevanSauce.GetPlayerCohort() == "NEW_SKINS(V3.7)")
        {
          string str =  string.Format("SET_NEWSKINS_{0:D2}_{1}", SkinManager.Instance.curSkinInfo.skinNumber, SkinManager.Instance.curSkinInfo.skinName);
            dcUtil.Log(str);
            GameAnalyticsSDK.GameAnalytics.NewDesignEvent(str);
        }
        else
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent(string.Format("USE_SKIN_{0}", SkinManager.Instance.skinId));
        
    }
    #endregion

    #region Popup manager
    public void AddPopup(MsgBox popup)
    {
        // Popups form a stack with the newest last.
        popupList.Add(popup);
    }

    // return - true : 처리했다, false : 처리할 popup이 없다.
    public bool ClosePopup()
    {
        // Closes only the topmost popup and returns false without effect on an empty list. The
        // popup leaves the list before OnNo runs, so the list no longer holds it during its
        // handler.
        if (popupList.Count == 0)
            return false;

        MsgBox popup = popupList[popupList.Count - 1] as MsgBox;
        popupList.RemoveAt(popupList.Count - 1);
        popup.OnNo();

        return true;
    }
    #endregion

    #region Achievement, game stat
    public void IncreaseGameStat(string name, int point = 1)
    {
        // Adds point to the stat stored under name, starting from 0 if the stat is absent, and
        // logs the new total.
        int _last = PlayerPrefs.GetInt(name, 0);
        _last += point;
        PlayerPrefs.SetInt(name, _last);

        dcUtil.Log(string.Format("{0}={1}", name, _last));
    }

    public void IncreaseGameStatPlayDay()
    {
        // Counts each calendar day once. Today's local date in MM/dd/yyyy form is compared with
        // the saved one, and only a different date adds to PLAYDAYS and becomes the new saved
        // date. Two calls on the same day add 1 in total.
        string last = PlayerPrefs.GetString(GameInfo.STAT_PLAYDAYSTIMESTAMP, "");

        string now = System.DateTime.Now.ToString("MM/dd/yyyy");

        if (last.CompareTo(now) == 0)
            return;

        IncreaseGameStat(STAT_PLAYDAYS);
        PlayerPrefs.SetString(GameInfo.STAT_PLAYDAYSTIMESTAMP, now);

        dcUtil.Log(now);
    }

    public bool IsAchievedGameStat(string name, int count)
    {
        int _cur = PlayerPrefs.GetInt(name, 0);

        // True once the stored count reaches count; a missing stat reads as 0.
        return (_cur >= count);
    }

    public int GetAchieveGameStat(string name)
    {
        return PlayerPrefs.GetInt(name, 0);
    }

    public int GetAchieveGameStat(int type)
    {
        // Maps an achievement type to its current progress; unknown types return 0.
        int _count = 0;
        switch (type)
        {
            case 1:     //reach points for endless role
                // Takes the larger of the saved best and the running score, so progress shows
                // during a run before UpdateBestScore saves it.
                _count = BestScore;
                if (_count < Score)
                    _count = (int)Score;
                break;
            case 2:     //play games for any mode
                _count = GetAchieveGameStat(STAT_PLAYGAMES);
                break;
            case 3:     //challenge mode, stage cleared
                _count = ClassicManager.Instance.GetClearCount();
                break;
            case 4:      //play days for any mode
                _count = GetAchieveGameStat(STAT_PLAYDAYS);
                break;
            case 5:     //use continue
                _count = GetAchieveGameStat(STAT_USEREVIVE);
                break;
            case 6:     //unlock skin to make box
                _count = GetAchieveGameStat(STAT_UNLOCKSKIN);
                break;
            case 7:     //speed race mode, stage cleared
                _count = SpeedManager.Instance.GetClearCount();
                break;
            case 8: //race mode, stage cleared
                _count = RaceManager.Instance.GetClearCount();
                break;
            case 9:
                // Type 9 reads the same play-day stat as type 4.
                _count = MonoSingleton<GameInfo>.Instance.GetAchieveGameStat(STAT_PLAYDAYS);
                break;
        }

        return _count;
    }
    #endregion

    /// <summary>
    /// The purchase plugin calls this by name with a product id. Each matching id adds its coins or
    /// revive lives, and unmatched ids grant nothing. The coin and revive displays are then
    /// refreshed if their screens exist.
    /// </summary>
    void OnPurchaseSuccess( string productid )
	{
		MyDebug.Log("iap--成功购买产品的ID是：" + productid);

		if (productid.Equals ("com.evtator.colorroad.buy_coins")) {
			this.Coin += 300;
		}
		if (productid.Equals ("com.evtator.colorroad.buy_revive_life")) {
			this.ReviveLife += 10;
		}
		if (productid.Equals ("com.evtator.colorroad.coin1")) {
			MonoSingleton<GameInfo>.Instance.Coin += 100;
		}
		if (productid.Equals ("com.evtator.colorroad.coin2")) {
			MonoSingleton<GameInfo>.Instance.Coin += 300;
		}
		if (productid.Equals ("com.evtator.colorroad.coin3")) {
			MonoSingleton<GameInfo>.Instance.Coin += 500;
		}
		if (UI.Instance.ready != null) {
			UI.Instance.ready.UpdateCoin ();
		}

		// In ENDLESS with an end screen, the end screen's revive count updates; otherwise the
		// challenge fail screen's count updates if that screen exists.
		if (GameLogic.gameMode == GameMode.ENDLESS && UI.Instance.end != null) {
			UI.Instance.end.ShowReviveLife ();
		} else if (UI.Instance.challengeFail != null) {
			UI.Instance.challengeFail.ShowReviveLife ();
		}
	}

	//GameInfo 补单机制
	void AddPurchase()
	{
		MyDebug.Log("iap--GameInfo--AddPurchase补单触发");

		// Tells the Java PurchaseHelper which GameObject and method to message on success, then
		// asks it to run addPurchase.
		AndroidJavaClass cls = new AndroidJavaClass("org.roid.purchase.PurchaseHelper");
		cls.SetStatic<string>("purchaseObject", this.gameObject.name);	//组件名：发消息方支付回调方法的赋值
		cls.SetStatic<string>("purchaseFunction", "OnPurchaseSuccess");
		cls.CallStatic("addPurchase");
	}
}
