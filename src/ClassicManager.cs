/*
 * Runs a classic challenge. A static table maps stage ids to goals, and StartMission resets the
 * score and timer and builds that stage's map. CheckSuccess is polled to compare the score with
 * the goal, or else to advance the time limit. Reaching the goal goes through OnComplete, which
 * sets bComplete first so later polls return at once, persists the clear and ends the game 1.5 s
 * later. The same stage map is regenerated whenever the player reaches a map end, and PlayerPrefs
 * hold the clear flags and how many stages the list has shown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dreamteck.Splines;
using Dreamteck.Splines.Primitives;
using DG.Tweening;

public class ClassicManager : MonoSingleton<ClassicManager>
{
    /// <summary>
    /// Each key matches the first constructor argument and is the id passed to StartMission. The
    /// arguments are key, type, value, speed and time, and time 0 means no time limit.
    /// </summary>
    static Dictionary<int, ClassicTable> table = new Dictionary<int, ClassicTable>() { 
        { 1, new ClassicTable( 1,  1,  20,  80,   0) },
        { 2, new ClassicTable( 2,  2,  20,  80,   0) },
        { 3, new ClassicTable( 3,  3, 230,  80,  30) },
        { 4, new ClassicTable( 4,  4,  10,  80,   0) },
        { 5, new ClassicTable( 5,  1,  15,  80,   0) },
        { 6, new ClassicTable( 6,  2, 100,  90,   0) },
        { 7, new ClassicTable( 7,  3, 170,  90,  30) },
        { 8, new ClassicTable( 8,  4,  11,  90,   0) },
        { 9, new ClassicTable( 9,  1,  30,  90,   0) },
        {10, new ClassicTable(10,  2, 250,  90,   0) },
        {11, new ClassicTable(11,  3, 190,  90,  30) },
        {12, new ClassicTable(12,  4,  12,  90,   0) },
        {13, new ClassicTable(13,  1,  20,  90,   0) },
        {14, new ClassicTable(14,  2, 170,  90,   0) },
        {15, new ClassicTable(15,  3, 150,  90,  35) }
    };

	public SplineComputer[] stageList;

	public int curStageId = 0;
	public ClassicTable curInfo = null;

	private float timer = 0;

    public bool bComplete = false;

	/// <summary>
	/// Returns null for an id that is not in the table; every call also logs each key.
	/// </summary>
	public ClassicTable GetInfo(int id)
    {
        foreach (int key in table.Keys)
        {
            Debug.Log("dev--古典ID是：" + key);
        }

        if (table.TryGetValue(id, out ClassicTable info))
        {
            return info;
        }
        else
        {
            return null;
        }
    }

	public void StartMission(int id)
	{
		dcUtil.Log (id);

		// 잘못된 값
		if (stageList.Length < id)
			return;
		
		// Score, completion flag and timer are cleared before the table entry sets the score type
		// for this mission.
		GameInfo.Instance.Score = 0;
        bComplete = false;
        timer = 0;
        curStageId = id;
		curInfo = GetInfo(id);
		GameLogic.gameMode = GameMode.CLASSIC;
		curInfo.OnStart ();

		// 초기화 후 생성
		StageManager.Instance.Init ();
		// Stage arrays are 0-based while ids start at 1, so id 3 builds stageList[2].
		StageManager.Instance.GenerateChallengeMap (stageList [id - 1]);
		StageManager.Instance.ChangeOriginSize ();

		// emit log "classic start : id"
		GameInfo.LogEventChallengeBegin ("CLASSIC", id);
	}	

	public void OnStart()
	{
		UI.Instance.challengeReady.gameObject.SetActive (false);
		GameController.Instance.gamestateReady.End ();
	}	

	/// <summary>
	/// Subscribes EndReached on the player follower; each call adds one more subscriber.
	/// </summary>
	public void OnEndReached()
	{
		Player.Instance.spline.onEndReached += EndReached;
	}

	public void EndReached()
	{
		dcUtil.Log("spline.onEndReached");

		// The same stage is generated again and the player restarts on it, so a classic run loops
		// one stage until it succeeds or fails.
		StageManager.Instance.GenerateChallengeMap(stageList[curStageId - 1]);
		Player.Instance.spline.computer = StageManager.Instance.GetNextMap();
		Player.Instance.spline.Restart(0);
		Player.Instance.LevelUp();
	}

	public void SetSpeed()
	{
		if (curInfo != null) {
			Player.Instance.SetSpeed (curInfo.speed);
		}
	}

	public void CheckSuccess()
	{
		if (bComplete)
			return;

		if (curInfo != null)
        {
			if (curInfo.CheckSuccess ()) {
                OnComplete();
            } else {
                CheckTimer();
            }
		}
	}

	public void CheckTimer()
	{
		if (bComplete)
			return;

		// Only entries with a positive time count down; with time 0, the label is left alone and
		// no timeout happens.
		if (curInfo != null && curInfo.time > 0) {
			// The timer is not reset here; StartMission and OnRevive clear it. With time 30 and
			// timer 12.7 the label shows 17.
			timer += Time.deltaTime;

			UI.Instance.ingame.challengeSec.text = string.Format("{0}", (int)(curInfo.time - timer));

			// Once timer passes the limit, the player dies without a splash and the fail panel's
			// text is replaced.
			if (timer > curInfo.time)
			{
                GameLogic.Instance.Dead(false);
                UI.Instance.challengeFail.textFail.text = "游戏结束";
            }
		}
	}

	public void OnComplete()
	{
		dcUtil.Log("OnComplete");

        // Set before anything else so CheckSuccess and CheckTimer ignore further polls.
        bComplete = true;

		Player.Instance.BecomeInvincible(false, 3);
        if (DalmevanSauce.GetPlayerCohort() != "NEW_WIN_SCREEN")
        {
            Camera.main.GetComponent<GrayScale>().ScaleAmount = 1;
        }
        UI.Instance.challengeComplete.Show ();
		UI.Instance.ingame.gameObject.SetActive (false);

        GameInfo.Instance.IncreaseGameStat(GameInfo.STAT_CLEARCLASSIC);

		// clear 연출 딜레이 후 리롤
		DOTween.Sequence()
			.AppendInterval(1.5f)
			.AppendCallback(() => {
				GameController.Instance.SetGameState(GameController.State.END);
				Player.Instance.BreakMove();
			});
        
        // Checked before AsClear so bChallengeClear is raised only on the first clear of this
        // stage.
        if (curInfo.IsCleared() == false)
        { 
            StageManager.Instance.bChallengeClear = true;
        }

        curInfo.AsClear();

		// for continue revive
		GameInfo.Instance.ForceAds = true;
		GameController.bShowChallenge = true;

		// show complete effect
		Player.Instance.ShowChallengeCompleteFx ();

        // emit log "classic complete : id"
        GameInfo.LogEventChallengeComplete ("CLASSIC", curStageId);

		if (GameInfo.Instance.UseChallengeMap)
		{
			// With the challenge map in use, the recorded last stage is one past the current
			// challengeLastStage.
			GameInfo.Instance.UpdateLastChallengeStage (StageManager.Instance.challengeLastStage + 1);
		}
    }

	IEnumerator GoToMain()
	{
		yield return new WaitForSeconds(1);

		OnGoMain ();

        StopCoroutine("GoToMain");
	}

	public void OnFail()
	{
		UI.Instance.challengeFail.Show ();
	}

	public void OnGoMain()
	{
		UI.Instance.fade.gameObject.SetActive (true);
		GameController.Instance.gamestateEnd.OnGoMain ();

        GameController.bShowChallenge = true;

		// emit log "classic fail : id"
		if (!bComplete)
		{
			GameInfo.LogEventChallengeFail("CLASSIC", curStageId); 
		}
		
	}

	public void OnRevive()
	{
		// Reset so a revived run gets the full time limit again, and the fail text is put back
		// after a timeout changed it.
		timer = 0f;
		UI.Instance.challengeFail.textFail.text = "失败";

        // emit log "classic revive : id"
        GameInfo.LogEventChallengeRevive ("CLASSIC", curStageId);

        UIChallenge.prevStageId = 0;
	}

    public int GetTableCount()
    {
        return table.Count;
    }

    public int GetClearCount()
    {
        int cnt = 0;

        foreach(KeyValuePair<int, ClassicTable> p in table)
        {
            if (p.Value.IsCleared())
            {
                cnt++;
            }
        }

        return cnt;
    }

    public bool HasNewStage()
    {
        // Example: a stored 12 with 15 table entries means there are new stages. SetShowedStage
        // then stores 15, so this turns false.
        return PlayerPrefs.GetInt("CLASSICLIST_SHOWED", 0) < GetTableCount();
    }

    public void SetShowedStage()
    {
        PlayerPrefs.SetInt("CLASSICLIST_SHOWED", GetTableCount());
    }
}
