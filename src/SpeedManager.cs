/*
 * Runs speed challenges. A static table keyed 1 to 15 supplies each stage's settings. StartMission
 * resets score and timer and generates the first track piece, and EndReached appends another piece
 * each time the player leaves a spline. CheckSuccess compares the score with the target and
 * otherwise advances a countdown that kills the player when it runs out. OnComplete marks the
 * stage cleared and ends the game after a delay, and OnRevive gives back time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dreamteck.Splines;
using Dreamteck.Splines.Primitives;
using DG.Tweening;

public class SpeedManager : MonoSingleton<SpeedManager>
{
	private static Dictionary<int, SpeedTable> table = new Dictionary<int, SpeedTable>
    {
        { 1, new SpeedTable(1, 3, 2, 70, 35) },
        { 2, new SpeedTable(2, 3, 2, 70, 34) },
        { 3, new SpeedTable(3, 3, 2, 70, 38) },
        { 4, new SpeedTable(4, 3, 3, 70, 49) },
        { 5, new SpeedTable(5, 3, 3, 70, 49) },
        { 6, new SpeedTable(6, 3, 3, 70, 53) },
        { 7, new SpeedTable(7, 3, 3, 70, 50) },
        { 8, new SpeedTable(8, 3, 3, 70, 51) },
        { 9, new SpeedTable(9, 3, 3, 70, 48) },
        { 10, new SpeedTable(10, 3, 3, 70, 50) },
        { 11, new SpeedTable(11, 3, 3, 70, 50) },
        { 12, new SpeedTable(12, 3, 4, 70, 65) },
        { 13, new SpeedTable(13, 3, 4, 70, 67) },
        { 14, new SpeedTable(14, 3, 4, 70, 62) },
        { 15, new SpeedTable(15, 3, 4, 70, 64) },
    }; 

	public SpeedStageInfo[] stageList;
	
	public int curStageId = 0;
	public SpeedTable curInfo = null;

	/// <summary>
	/// Seconds elapsed in the current stage. StartMission resets it, only CheckTimer advances it,
	/// and OnRevive reduces it.
	/// </summary>
	private float timer = 0;
	public bool bComplete = false;

	public SpeedTable GetInfo(int id)
	{
		SpeedTable val;
		if( !table.TryGetValue(id, out val)) return null;
		return val;
	}

	/// <summary>
	/// Returns early for ids above the stage list length. Otherwise it resets score, timer and
	/// result flag before applying the row, so a retry starts from zero.
	/// </summary>
	public void StartMission(int id)
	{
		dcUtil.Log(id);
		
		if(stageList.Length < id) return;
		
		GameInfo.Instance.Score = 0;
		bComplete = false;
		timer = 0;

		curStageId = id;
		curInfo = GetInfo(id);

		GameLogic.gameMode = GameMode.SPEED;
		curInfo.OnStart();

        StageManager.Instance.Init();
		StageManager.Instance.GenerateChallengeMap(stageList[id - 1].stageList, 1);

        GameInfo.LogEventChallengeBegin("SPEED", id);
	}

	public void OnStart()
	{
		UI.Instance.challengeReady.gameObject.SetActive(false);
		GameController.Instance.gamestateReady.End();
	}

	public void OnEndReached()
	{
		Player.Instance.spline.onEndReached += EndReached;
	}

	public void EndReached()
	{
		dcUtil.Log("spline.onEndReached");
		
		// Each lap appends one piece before switching maps, so the track keeps extending.
		StageManager.Instance.GenerateChallengeMap(stageList[curStageId - 1].stageList, 1);

		Player.Instance.spline.computer = StageManager.Instance.GetNextMap();
		Player.Instance.spline.Restart();
		Player.Instance.LevelUp();
		
		// Under GOALLINE scoring, ball score is added only once LevelUp has raised Level above 2.
		if(Player.Instance.scoreType == Player.ScoreType.GOALLINE) {
			if( Player.Instance.Level > 2 ) {
				int score = Player.Instance.BallScore;
				GameInfo.Instance.IncreaseScore(score);
				UI.Instance.ingame.ShowPointAnimation();
			}
		}
		
		// The lap display runs while Track is at most value, and the lap equal to value shows as
		// gold. With value 3, tracks 1 and 2 show plain, track 3 shows gold and later tracks show
		// nothing.
		if( Player.Instance.Track <= curInfo.value ) 
		{
			bool bGold = Player.Instance.Track == curInfo.value;
			UI.Instance.ingame.ShowLap(bGold);
		}
	}


	public void SetSpeed()
	{
		if(curInfo != null) {
			Player.Instance.SetSpeed(curInfo.speed);
		}
	}

	public void CheckSuccess()
	{
		if(bComplete) return;
	
		if(curInfo != null) {
			if(curInfo.CheckSuccess()) {
				OnComplete();
			} else {
                CheckTimer();
            }
		}
	}

	/// <summary>
	/// Counts only when the row has a positive time. The shown seconds are truncated: time 35 with
	/// timer 10.4 shows 24. Once the timer passes the limit, the player dies and the fail text is
	/// set.
	/// </summary>
	public void CheckTimer()
	{
		if(bComplete) return;

		if(curInfo != null && curInfo.time > 0) {
			timer += Time.deltaTime;
			UI.Instance.ingame.speedSec.text = string.Format("{0}", (int)(curInfo.time - timer));

			if(timer > curInfo.time) {
				GameLogic.Instance.Dead(false);
                UI.Instance.challengeFail.textFail.text = "超时";
			}
        }
	}

	public void OnComplete()
	{
        dcUtil.Log("OnComplete");

        bComplete = true;
		// The player becomes invincible, and a DOTween sequence delays the END state and braking
		// by 1.5 s so the finish plays out first.
		Player.Instance.BecomeInvincible(false, 3);
        Camera.main.GetComponent<GrayScale>().ScaleAmount = 1f;
		UI.Instance.challengeComplete.Show();
		UI.Instance.ingame.gameObject.SetActive(false);
        GameInfo.Instance.IncreaseGameStat(GameInfo.STAT_CLEARCLASSIC, 1);
		DOTween.Sequence().AppendInterval(1.5f).AppendCallback(()=> {
			GameController.Instance.SetGameState(GameController.State.END);
			Player.Instance.BreakMove(null);
        });

		// Checked before AsClear writes the flag, so bChallengeClear is set only on a first clear.
		if(!curInfo.IsCleared()) {
			StageManager.Instance.bChallengeClear = true;
		}
		curInfo.AsClear();
		GameInfo.Instance.ForceAds = true;
		GameController.bShowChallenge = true;
        Player.Instance.ShowChallengeCompleteFx();
        GameInfo.LogEventChallengeComplete("SPEED", curStageId);

		// With challenge maps in use, the stored last challenge stage becomes StageManager's value
		// plus one.
		if(GameInfo.Instance.UseChallengeMap) {
			GameInfo.Instance.UpdateLastChallengeStage(StageManager.Instance.challengeLastStage + 1);
		}
    }

	IEnumerator GoToMain()
	{
		yield return new WaitForSeconds(1f);
		
		OnGoMain();
		
		StopCoroutine("GoToMain");
	}

    public void OnFail()
    {
        UI.Instance.challengeFail.Show();
        UI.Instance.challengeFail.textPlusSec.gameObject.SetActive(true);
    }

    /// <summary>
    /// Logs a fail event only when leaving without a result.
    /// </summary>
    public void OnGoMain()
	{
		UI.Instance.fade.gameObject.SetActive( true );
        GameController.Instance.SetGameState(GameController.State.END);
		Player.Instance.spline.followSpeed = 0;
		GameController.Instance.gamestateEnd.OnGoMain();
		GameController.bShowChallenge = true;
		
		if( !bComplete ) {
			GameInfo.LogEventChallengeFail("SPEED", curStageId);
		}
	}

	public void OnRevive()
	{
		// A revive gives back 5 s and can push the timer below zero. At 2 s it becomes -3 s, so
		// the display then shows more than the full limit.
		timer -= 5f;
		GameInfo.LogEventChallengeRevive("SPEED", curStageId);
		UIChallenge.prevStageId = 0;
    }

	public int GetTableCount()
	{
		return table.Count;
	}
	
	public int GetClearCount()
	{
		int count = 0;
		foreach (KeyValuePair<int, SpeedTable> item in table) {
			if(item.Value.IsCleared())
				count++;
		}
		return count;
	}

	/// <summary>
	/// True while fewer stages are marked as seen than the table holds. SetShowedStage stores the
	/// current count, so adding rows makes this true again.
	/// </summary>
	public bool HasNewStage()
	{
		return PlayerPrefs.GetInt("SPEEDLIST_SHOWED", 0) < GetTableCount();
    }

	public void SetShowedStage()
	{
		PlayerPrefs.SetInt("SPEEDLIST_SHOWED", GetTableCount());
	}
}
