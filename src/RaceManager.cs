/*
 * Runs race challenges. A static table keyed by stage id supplies each stage's settings.
 * StartMission builds the track from the matching StageInfo splines, spawns graded, recoloured AI
 * rivals and seeds a ranking list with the player. While the race runs, CheckSuccess re-sorts that
 * list by race progress, moves the progress marker and, once the player's Track passes the stage's
 * piece count, ends the race as complete or failed. Result handlers show UI, log events and store
 * the next stage under the RACE_LAST_STAGE preference, which Start reads back; navigation handlers
 * all leave through OnGoMain.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dreamteck.Splines;
using UnityEngine.UI;

public class RaceManager : MonoSingleton<RaceManager>
{
    /// <summary>
    /// Race stage settings keyed 1 to 30. Stage ids also index stageList as id - 1, so a key and
    /// its array slot must describe the same stage. IsLastStageCleared looks up the key equal to
    /// the row count, which is 30 here.
    /// </summary>
    static Dictionary<int, RaceTable> table = new Dictionary<int, RaceTable>
    {
        { 1, new RaceTable(1, 3, 1, 65, 0, 1f , 0.9f, 0.7f, 0.6f, 0.5f, 0.4f, 1, 2, 0) },
        { 2, new RaceTable(2, 3, 1, 65, 0, 1f , 0.9f, 0.7f, 0.6f, 0.5f, 0.4f, 1, 2, 0) },
        { 3, new RaceTable(3, 3, 1, 65, 0, 1f , 0.9f, 0.7f, 0.6f, 0.5f, 0.4f, 1, 2, 0) },
        { 4, new RaceTable(4, 3, 1, 65, 0, 1f , 0.9f, 0.7f, 0.6f, 0.5f, 0.4f, 1, 2, 0) },
        { 5, new RaceTable(5, 3, 1, 65, 0, 1f , 0.9f, 0.7f, 0.6f, 0.5f, 0.4f, 1, 2, 0) },
        { 6, new RaceTable(6, 3, 1, 65, 0, 1f , 0.9f, 0.7f, 0.6f, 0.5f, 0.4f, 2, 2, 0) },
        { 7, new RaceTable(7, 3, 1, 65, 0, 1f , 0.9f, 0.7f, 0.6f, 0.5f, 0.4f, 2, 2, 0) },
        { 8, new RaceTable(8, 3, 1, 65, 0, 1f , 0.9f, 0.7f, 0.6f, 0.5f, 0.4f, 2, 2, 0) },
        { 9, new RaceTable(9, 3, 1, 65, 0, 1f , 0.9f, 0.7f, 0.6f, 0.5f, 0.4f, 2, 2, 0) },
        { 10, new RaceTable(10, 3, 1, 65, 0, 1f , 0.9f, 0.7f, 0.6f, 0.5f, 0.4f, 2, 2, 0) },
        { 11, new RaceTable(11, 3, 1, 65, 0, 1f , 0.9f, 0.7f, 0.65f, 0.55f, 0.45f, 2, 3, 0) },
        { 12, new RaceTable(12, 3, 1, 65, 0, 1f , 0.9f, 0.7f, 0.65f, 0.55f, 0.45f, 2, 3, 0) },
        { 13, new RaceTable(13, 3, 1, 65, 0, 1f , 0.9f, 0.7f, 0.65f, 0.55f, 0.45f, 2, 3, 0) },
        { 14, new RaceTable(14, 3, 1, 65, 0, 1f , 0.9f, 0.7f, 0.65f, 0.55f, 0.45f, 2, 3, 0) },
        { 15, new RaceTable(15, 3, 1, 65, 0, 1f , 0.9f, 0.7f, 0.65f, 0.55f, 0.45f, 2, 3, 0) },
        { 16, new RaceTable(16, 3, 1, 65, 0, 1f , 0.9f, 0.7f, 0.65f, 0.55f, 0.45f, 3, 4, 0) },
        { 17, new RaceTable(17, 3, 1, 65, 0, 1f , 0.9f, 0.7f, 0.65f, 0.55f, 0.45f, 3, 4, 0) },
        { 18, new RaceTable(18, 3, 1, 65, 0, 1f , 0.9f, 0.7f, 0.65f, 0.55f, 0.45f, 3, 4, 0) },
        { 19, new RaceTable(19, 3, 1, 65, 0, 1f , 0.9f, 0.7f, 0.65f, 0.55f, 0.45f, 3, 4, 0) },
        { 20, new RaceTable(20, 3, 1, 65, 0, 1f , 0.9f, 0.7f, 0.65f, 0.55f, 0.45f, 3, 4, 0) },
        { 21, new RaceTable(21, 3, 1, 65, 0, 1f , 0.9f, 0.7f, 0.65f, 0.55f, 0.45f, 3, 5, 0) },
        { 22, new RaceTable(22, 3, 1, 65, 0, 1f , 0.9f, 0.7f, 0.65f, 0.55f, 0.45f, 3, 5, 0) },
        { 23, new RaceTable(23, 3, 1, 65, 0, 1f , 0.9f, 0.7f, 0.65f, 0.55f, 0.45f, 3, 5, 0) },
        { 24, new RaceTable(24, 3, 1, 65, 0, 1f , 0.9f, 0.7f, 0.65f, 0.55f, 0.45f, 3, 5, 0) },
        { 25, new RaceTable(25, 3, 1, 65, 0, 1f , 0.9f, 0.7f, 0.65f, 0.55f, 0.45f, 3, 5, 0) },
        { 26, new RaceTable(26, 3, 1, 65, 0, 1f , 0.9f, 0.7f, 0.65f, 0.55f, 0.45f, 4, 5, 0) },
        { 27, new RaceTable(27, 3, 1, 65, 0, 1f , 0.9f, 0.7f, 0.65f, 0.55f, 0.45f, 4, 5, 0) },
        { 28, new RaceTable(28, 3, 1, 65, 0, 1f , 0.9f, 0.7f, 0.7f, 0.6f, 0.5f, 4, 5, 0) },
        { 29, new RaceTable(29, 3, 1, 65, 0, 1f , 0.9f, 0.7f, 0.7f, 0.6f, 0.5f, 4, 5, 0) },
        { 30, new RaceTable(30, 3, 1, 65, 0, 1f , 0.9f, 0.7f, 0.7f, 0.6f, 0.5f, 4, 5, 0) },
    }; 

	/// <summary>
	/// Track pieces per stage, indexed by id - 1. StartMission ignores ids above this array's
	/// length.
	/// </summary>
	public StageInfo[] stageList;
	
	/// <summary>
	/// Start loads the stored last stage into this field, defaulting to 1, and StartMission
	/// overwrites it.
	/// </summary>
	public int curStageId = 0;
	public RaceTable curInfo = null;
	
	/// <summary>
	/// Live rival instances. StartMission creates them and ClearAIList destroys them.
	/// </summary>
	public List<AI> aiList = new List<AI>();
	/// <summary>
	/// Holds the player plus every rival, and CalculateRank keeps it in race order.
	/// </summary>
	private List<Player> ranking = new List<Player>();
	/// <summary>
	/// Set once a result is shown. After that CheckSuccess stops evaluating and OnFail no longer
	/// logs a fail event.
	/// </summary>
	public bool bComplete = false;

	public const float RoadWidth = 3.5f;

    public AI aiPrefab;

	public void Start()
	{
		curStageId = PlayerPrefs.GetInt("RACE_LAST_STAGE", 1);
	}

	/// <summary>
	/// Returns null for an id outside the table instead of throwing.
	/// </summary>
	public RaceTable GetInfo(int id)
	{
		RaceTable val;
		if( !table.TryGetValue(id, out val)) return null;
		return val;
	}

	/// <summary>
	/// Sets up a 1-based stage id. It records the id, applies the table row, builds the map, spawns
	/// rivals and rebuilds the ranking. It returns without touching any state when the id exceeds
	/// the stage list.
	/// </summary>
	public void StartMission(int id)
	{
		dcUtil.Log(string.Format("RaceManager.StartMission - {0}", id));
		
		if(stageList.Length < id) return;

		bComplete = false;

		curStageId = id;
		curInfo = GetInfo(id);

		GameLogic.gameMode = GameMode.RACE;
		curInfo.OnStart();

        if( DalmevanSauce.GetPlayerCohort() == "CHANGE_UI_SKIN" ) {
            Player.Instance.StopBallAnimation();
            Player.Instance.SetCameraAsNormal();
        }

        StageManager.Instance.Init();
		// Requests one piece more than the stage holds, so a stage with 3 splines passes a count
		// of 4.
		StageManager.Instance.GenerateChallengeMapImmediately(stageList[id - 1].stageList, stageList[id - 1].stageList.Length + 1);
        StageManager.Instance.ChangeOriginSize();

        GameInfo.LogEventChallengeBegin("RACE", id);

        #region AI
        // Rivals of a race started before and left for the map go first.
        ClearAIList();
        List<int> colorPool = new List<int>();
        List<int> grades = new List<int>();

        // One rival per grade slot. For example, counts 1, 2 and 0 give three rivals with grades
        // {1, 2, 2}.
        int aiCount = curInfo.aiCount1 + curInfo.aiCount2 + curInfo.aiCount3;

        for (int i = 0; i < curInfo.aiCount1; i++) {
            grades.Add(1);
        }
        for( int i = 0; i < curInfo.aiCount2; i++) {
            grades.Add(2);
        }
        for (int i = 0; i < curInfo.aiCount3; i++) {
            grades.Add(3);
        }

        // Rivals are spaced 15 units apart along local z: rival 0 sits at 0, rival 1 at 15 and
        // rival 2 at 30.
        float interval = 15f;

        for ( int i = 0; i < aiCount; i++ )
        {
			AI ai = Instantiate(aiPrefab);
			ai.gameObject.SetActive(true);
            aiList.Add(ai);

			int idx = 0;
            ai.Init();
            ai.tail.SetActive(false);

            ai.transform.Translate(0f, 0f, i * interval);

            // Alternates sides of the road: even indices shift +2 on x and odd indices shift -2.
            float offset = 2f * ( (i % 2 == 0) ? 1 : -1 );
            ai.ball.transform.Translate(offset, 0f, 0f);
            
            ai.SetFirstMap();
            #region AI GRADE
            // Grades are drawn without replacement, so the grade mix always matches the counts and
            // only the order of rivals is random.
            idx = Random.Range(0, grades.Count);
            int grade = grades[idx];
            grades.RemoveAt(idx);
            switch (grade)
            {
                case 1:
                    ai.collectBallRate = curInfo.aiCollectBall1;
                    ai.collectDashRate = curInfo.aiCollectDash1;
                    break;
                case 2:
                    ai.collectBallRate = curInfo.aiCollectBall2;
                    ai.collectDashRate = curInfo.aiCollectDash2;
                    break;
                case 3:
                    ai.collectBallRate = curInfo.aiCollectBall3;
                    ai.collectDashRate = curInfo.aiCollectDash3;
                    break;
            }
            ai.grade = grade;
            #endregion
            #region AI COLOR
            // The pool holds the skins listed for the player's current skin, minus the player's
            // own skin. Skins are drawn without replacement and the pool refills when empty, so a
            // colour repeats only after the pool is used up.
            if ( colorPool.Count == 0 )
            {
                List<int> list = SkinManager.aiSkinList[ SkinManager.Instance.skinId ];
                for ( int j = 0; j < list.Count; j++ ) {
                    if( list[j] != SkinManager.Instance.skinId ) {
                        colorPool.Add( list[j] );
                    }
                }
            }
            idx = Random.Range(0, colorPool.Count);
            int skinId = colorPool[idx];
            colorPool.RemoveAt(idx);
            ai.InitSkin( skinId );
            #endregion
        }
        #endregion

        // The player goes first, then rivals in reverse, so the farthest-spawned rival sits second
        // before the first sort. The last race's ranking is dropped first.
        ranking.Clear();
        ranking.Add(Player.Instance);
        for ( int i = aiList.Count - 1; i >= 0; i-- ) {
            ranking.Add( aiList[i] );
        }

        // Initial ranks count down with index. With three rivals, rival 0 (spawned nearest) gets 3
        // and rival 2 (farthest) gets 1. The player's rank is not set here.
        for ( int i = 0; i < aiList.Count; i++ ) {
            aiList[i].SetRank( aiList.Count - i );
        }

        if( DalmevanSauce.GetPlayerCohort() == "CHANGE_UI_SKIN" ) {
            // The ready screen's rival progress is refreshed through a 0.1 s delayed callback
            // rather than right away.
            UI.Instance.ingame.InitRaceNewAIProgress(aiList.Count);
            dcUtil.Instance.DelayCallback(() => {
                UI.Instance.challengeReady.UpdateRaceNewAIProgress();
            }, 0.1f);
        }

    }

	/// <summary>
	/// Runs when the race begins. It hides the ready screen, ends the ready state, turns on rival
	/// tails (hidden at spawn) and counts the play.
	/// </summary>
	public void OnStart()
	{
		UI.Instance.challengeReady.gameObject.SetActive(false);
		GameController.Instance.gamestateReady.End();
		foreach (AI ai in aiList) {
			ai.tail.SetActive( true );
		}
        GameInfo.Instance.RacePlayCount++;
	}

	/// <summary>
	/// Hooks EndReached to the end of the player's current spline.
	/// </summary>
	public void OnEndReached()
	{
		Player.Instance.spline.onEndReached += EndReached;
	}

	/// <summary>
	/// When the player runs off a spline, this switches to the next map for the player's level,
	/// restarts from its start and raises the level.
	/// </summary>
	public void EndReached()
	{
		dcUtil.Log("Race.spline.onEndReached");
		
		Player.Instance.spline.computer = StageManager.Instance.GetNextMap(Player.Instance.Level);
		Player.Instance.spline.Restart();
		Player.Instance.LevelUp();
	}

	/// <summary>
	/// Generates one more piece only when no map exists yet at index, so repeated calls for the
	/// same index generate once.
	/// </summary>
	public void GenerateMap(int index)
	{
        if (!StageManager.Instance.IsExistNextMap(index))
        {
            StageManager.Instance.GenerateChallengeMap(stageList[curStageId - 1].stageList, 1);
        }
	}
	
	/// <summary>
	/// Piece count of the current stage. It needs curStageId to be at least 1.
	/// </summary>
	public int GetStageListLength()
	{
		return stageList[curStageId - 1].stageList.Length;
	}

	/// <summary>
	/// Gives the player and every rival the same table speed. It does nothing before a stage has
	/// started.
	/// </summary>
	public void SetSpeed()
	{
		if(curInfo != null) {
			Player.Instance.SetSpeed(curInfo.speed);
			for ( int i = 0; i < aiList.Count; i++ ) {
				aiList[i].SetSpeed( curInfo.speed);
			}
		}
	}

	/// <summary>
	/// Updates ranks and the progress bar on every call until a result is set. Once Track exceeds
	/// the piece count (Track 4 on a 3-piece stage), it brakes the player, sets END and hides the
	/// tail in the brake callback, and asks the table row whether the race succeeded.
	/// </summary>
	public void CheckSuccess()
	{
		if(bComplete) return;

		CalculateRank();
        UpdatePlayerProgress();

        if( curInfo != null && Player.Instance.Track > GetStageListLength() )
        {
            Player.Instance.BreakMove( () => {
                GameController.Instance.SetGameState(GameController.State.END);
                Player.Instance.tail.SetActive(false);
            });

            if (curInfo.CheckSuccess()) {
                OnComplete();
            } 
            else 
            {
                OnFailAtGoalline();
            }
		}
	}
	
	/// <summary>
	/// Freezes every rival when the player dies, so OnRevive can resume them.
	/// </summary>
	public void OnDead()
	{
		for( int i = 0; i < aiList.Count; i++ ) {
			aiList[i].PauseMove();
		}
	}
	
	/// <summary>
	/// The ADD_RACE_IN_CHALLENGE cohort gets the generic complete panel and also sets
	/// bShowChallenge; other cohorts get the race panel. Both branches mark the stage cleared,
	/// force ads and store the next stage.
	/// </summary>
	public void OnComplete()
	{
		dcUtil.Log("OnComplete");

        if( DalmevanSauce.GetPlayerCohort() == "ADD_RACE_IN_CHALLENGE" ) {
            bComplete = true;
            Camera.main.GetComponent<GrayScale>().ScaleAmount = 1f;
            UI.Instance.challengeComplete.Show();
            UI.Instance.ingame.gameObject.SetActive(false);
            curInfo.AsClear();
            GameInfo.Instance.ForceAds = true;
            GameController.bShowChallenge = true;
            GameInfo.LogEventChallengeComplete("RACE", curStageId);
            IncreaseStage();
            return;
        }

        bComplete = true;
        Camera.main.GetComponent<GrayScale>().ScaleAmount = 1f;
        UI.Instance.challengeComplete.ShowRaceComplete();
        UI.Instance.ingame.gameObject.SetActive(false);
        curInfo.AsClear();
        GameInfo.Instance.ForceAds = true;
        GameInfo.LogEventChallengeComplete("RACE", curStageId);
        IncreaseStage();
    }

    /// <summary>
    /// Stores the next stage, capped at 30: clearing 29 stores 30, and clearing 30 stores 30 again.
    /// </summary>
    void IncreaseStage()
    {
        int result = curStageId + 1;
        const int LAST_STAGE_ID = 30;
        if (result > LAST_STAGE_ID)
        {
            result = LAST_STAGE_ID;
        }
        PlayerPrefs.SetInt("RACE_LAST_STAGE", result);
    }

    /// <summary>
    /// Handles crossing the line without success. It sets bComplete so CheckSuccess stops, but
    /// unlike OnComplete it neither marks the stage cleared nor stores a new stage.
    /// </summary>
    public void OnFailAtGoalline()
    {
        dcUtil.Log("OnFailAtGoalline");

        bComplete = true;
        UI.Instance.challengeFail.ShowRace();
        Camera.main.GetComponent<GrayScale>().ScaleAmount = 1f;
        UI.Instance.ingame.gameObject.SetActive(false);
    }

    /// <summary>
    /// Logs the fail event only while bComplete is false, so no fail event is logged after
    /// OnComplete or OnFailAtGoalline.
    /// </summary>
    public void OnFail()
    {
        dcUtil.Log("OnFail");

        UI.Instance.challengeFail.Show();
        if ( !bComplete )
            GameInfo.LogEventChallengeFail("RACE", curStageId);
    }

    /// <summary>
    /// The ADD_RACE_IN_CHALLENGE cohort returns to main with the challenge screen flagged; other
    /// cohorts switch to the complete panel's fail view.
    /// </summary>
    public void OnTapToContinue()
    {
        UI.Instance.challengeFail.gameObject.SetActive(false);
        if (DalmevanSauce.GetPlayerCohort() == "ADD_RACE_IN_CHALLENGE") {
            GameController.bShowChallenge = true;
            OnGoMain();
            return;
        }
        UI.Instance.challengeComplete.ShowRaceFailOnComplete();
    }

    /// <summary>
    /// Identical to OnTryAgain: both only flag an immediate race start and leave for main.
    /// </summary>
    public void OnNextStage()
    {
        GameController.bBeginRaceImmediately = true;
        OnGoMain();
    }

    public void OnTryAgain()
    {
        GameController.bBeginRaceImmediately = true;
        OnGoMain();
    }

    /// <summary>
    /// Acts only when a rewarded video is available, and sets ForceNoAds before showing it. A
    /// finished video clears the stage, stores the next stage and flags an immediate race start; an
    /// unfinished one just returns to main.
    /// </summary>
    public void OnSkipTrack()
    {
        if (DalmevanSauce.IsRewardedVideoAvailable())
        {
            GameInfo.Instance.ForceNoAds = true;
            DalmevanSauce.ShowRewardedVideo(delegate (bool isComplete)
            {
                if (isComplete)
                {
                    GameInfo.LogEventRaceSkip(curStageId);
                    curInfo.AsClear();
                    IncreaseStage();
                    GameController.bBeginRaceImmediately = true;
                    OnGoMain();
                }
                else
                {
                    OnGoMain();
                }
            });
        }
    }


    IEnumerator GoToMain()
	{
		yield return new WaitForSeconds(1f);
		
		OnGoMain();
		
		StopCoroutine("GoToMain");
	}
	
	/// <summary>
	/// Shows the fade, ends the game state and stops the player's spline movement before handing
	/// off to the end state's own OnGoMain.
	/// </summary>
	public void OnGoMain()
	{
		UI.Instance.fade.gameObject.SetActive( true );
        GameController.Instance.SetGameState(GameController.State.END);
		Player.Instance.spline.followSpeed = 0;
        GameController.Instance.gamestateEnd.OnGoMain();
    }

	/// <summary>
	/// Counterpart of OnDead: after logging the revive, it resumes every rival.
	/// </summary>
	public void OnRevive()
	{
        GameInfo.LogEventChallengeRevive("RACE", curStageId);
        UIChallenge.prevStageId = 0;
        for ( int i = 0; i < aiList.Count; i++ ) {
			aiList[i].ResumeMove();
		}
	}
	
	public int GetTableCount()
	{
		return table.Count;
	}
	
	/// <summary>
	/// Counts rows whose IsCleared reports true.
	/// </summary>
	public int GetClearCount()
	{
		int count = 0;
		foreach (KeyValuePair<int, RaceTable> item in table) {
			if(item.Value.IsCleared())
				count++;
		}
		return count;
	}
	
	public bool IsLastStageCleared()
	{
		RaceTable lastRaceTable = table[GetTableCount()];
		return ( lastRaceTable != null && lastRaceTable.IsCleared() );
	}


	/// <summary>
	/// Orders racers by descending race progress so the leader sorts first. Ties compare equal, and
	/// List.Sort is unstable, so tied racers may swap places between calls.
	/// </summary>
	public class PlayerComparer : IComparer<Player>
	{
		public int Compare(Player x, Player y)
		{
			float xProgress = x.GetCurrentRaceProgress();
			float yProgress = y.GetCurrentRaceProgress();

			if ( xProgress > yProgress ) return -1;
			if ( xProgress < yProgress ) return 1;

			return 0;
		}
	}

	/// <summary>
	/// Ranks are 1-based positions after the sort, so the racer furthest ahead gets 1.
	/// </summary>
	public void CalculateRank()
	{
		ranking.Sort(new PlayerComparer());
		for ( int i = 0; i < ranking.Count; i++ ) {
			ranking[i].SetRank( i+1 );
		}
	}

	/// <summary>
	/// Progress is race progress divided by the piece count, clamped to 0..1. For example, 1.5 on a
	/// 3-piece stage gives 0.5, which places the marker halfway along x between its from and to
	/// markers.
	/// </summary>
	public void UpdatePlayerProgress()
	{
		float p = Player.Instance.GetCurrentRaceProgress() / GetStageListLength();

		if( p < 0 ) p = 0;
		if( p > 1 ) p = 1;
        
        if ( DalmevanSauce.GetPlayerCohort() == "CHANGE_UI_SKIN" )
        {
            // Only x is scaled, so the marker takes the y and z of the to marker.
            Vector3 pos = UI.Instance.ingame.raceCurrentPosToNew.rectTransform.localPosition - UI.Instance.ingame.raceCurrentPosFromNew.rectTransform.localPosition;
            pos.x *= p;
            UI.Instance.ingame.raceCurrentPosNew.rectTransform.localPosition = UI.Instance.ingame.raceCurrentPosFromNew.rectTransform.localPosition + pos;
            UI.Instance.ingame.UpdateRaceNewAIProgress();
            return;
        }

        Vector3 pos2 = UI.Instance.ingame.raceCurrentPosTo.rectTransform.localPosition - UI.Instance.ingame.raceCurrentPosFrom.rectTransform.localPosition;
        pos2.x *= p;
        UI.Instance.ingame.raceCurrentPos.rectTransform.localPosition = UI.Instance.ingame.raceCurrentPosFrom.rectTransform.localPosition + pos2;
    }

    /// <summary>
    /// Destroys every rival GameObject and empties the list.
    /// </summary>
    public void ClearAIList()
    {
        dcUtil.Log("RaceManager.ClearAIList");
        foreach (var item in aiList)
        {
            Destroy(item.gameObject);
        }
        aiList.Clear();
    }

    /// <summary>
    /// Acts only once the race map is loaded. It shows again the rivals and map pieces that
    /// HideCreatedRes hid.
    /// </summary>
    public void ShowCreatedRes()
    {
        if (UI.Instance.challengeMap.bLoadedRaceMap)
        {
            foreach (var ai in aiList)
            {
                ai.gameObject.SetActive(true);
            }
            StageManager.Instance.ShowMapsList();
        }
    }

    public void HideCreatedRes()
    {
        if (UI.Instance.challengeMap.bLoadedRaceMap)
        {
            foreach (var ai in aiList)
            {
                ai.gameObject.SetActive(false);
            }
            StageManager.Instance.HideMapsList();
        }
    }

}
