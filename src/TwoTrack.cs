/*
 * Runs the two-track challenge. Each TwoTrackTable row gives a stage's speed and time limit and
 * keeps its clear flag in PlayerPrefs, while TwoTrackManager plays the matching layout from
 * stageList one segment at a time. StartMission resets the run and builds the first segment, and
 * EndReached builds and switches to the next segment each time the spline ends. The stage is won
 * once Track passes the layout's segment count; completion marks the row cleared and returns to
 * the main screen after a delay. The per-frame timer check fails the run when a limit is set and
 * exceeded.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Dreamteck.Splines;
 
/// <summary>
/// One challenge row: the manager reads speed and time, while GetDesc ignores type and value.
/// </summary>
public class TwoTrackTable : ChallengeInfo {
	public int key;
	public int type;
	public int value;
	public int speed;
	public int time;
 
	public TwoTrackTable(int _key, int _type, int _value, int _speed, int _time ){
		key = _key;
		type = _type;
		value = _value;
		speed = _speed;
		time = _time;
	}
 
 
	public static string[] missionDesc = new string[] {
		"",
		"到达终点线!"
	};
 
	public override string GetDesc () {
		return missionDesc[1];
	}
 
	public override string GetTitle (){
		return string.Format("2Track {0}", key);
	}
	
	public void OnStart(){
		Player.Instance.scoreType = Player.ScoreType.GOALLINE;
	}
	
	public bool CheckSuccess(){
		// True once the current GameInfo score reaches value, for example 230 or more for row 3.
		return MonoSingleton<GameInfo>.Instance.Score >= value;
	}
		
	public void AsClear(){
		// The key is per row, for example TWOTRACK_3; IsCleared reads the same key, with 0 meaning
		// not cleared.
		PlayerPrefs.SetInt(string.Format("TWOTRACK_{0}", key), 1);
	}
	
	public override bool IsCleared(){
		return PlayerPrefs.GetInt(string.Format("TWOTRACK_{0}", key),0) == 1;
	}
}

public class TwoTrackManager : MonoSingleton<TwoTrackManager>{
	/// <summary>
	/// Same values as the stage-mode table; ids above 15 have no row.
	/// </summary>
	static Dictionary<int, TwoTrackTable> table = new Dictionary<int, TwoTrackTable>() {
		//int key, int type, int value, int speed, int time
		{ 1, new TwoTrackTable(1, 1, 20, 70, 0) },
		{ 2, new TwoTrackTable(2, 2, 20, 70, 0) },
		{ 3, new TwoTrackTable(3, 3, 230, 70, 25) },
 
		{ 4, new TwoTrackTable(4, 4, 10, 75, 0) },
		{ 5, new TwoTrackTable(5, 1, 15, 75, 0) },
		{ 6, new TwoTrackTable(6, 2, 100, 75, 0) },
		{ 7, new TwoTrackTable(7, 3, 170, 80, 30) },
		{ 8, new TwoTrackTable(8, 4, 11, 80, 0) },
		{ 9, new TwoTrackTable(9, 1, 30, 80, 0) },
		{ 10, new TwoTrackTable(10,2, 250, 80, 0) },
		{ 11, new TwoTrackTable(11,3, 190, 80, 30) },
		{ 12, new TwoTrackTable(12,4, 12, 80, 0) },
		{ 13, new TwoTrackTable(13,1, 20, 80, 0) },
		{ 14, new TwoTrackTable(14,2, 170, 80, 0) },
		{ 15, new TwoTrackTable(15,3, 150, 70, 35) },
	};
 
	public StageInfo[] stageList;
	
	public int curStageId;
	public TwoTrackTable curInfo;
	private float timer;
	public bool bComplete = false;
	
	public const float RoadWidth = 1.1f;
	
	public TwoTrackTable GetInfo(int id){
		TwoTrackTable info;
		if(!table.TryGetValue (id, out info)) {
			return null;
		}
			
		return info;
	}
	
	public void StartMission(int id){
		dcUtil.Log (id);
		// Ids past the layout count are ignored, which leaves the previous run's state in place.
		if (stageList.Length < id) {
			return;
		}
		
		bComplete = false;
		timer = 0;
		curStageId = id;
		curInfo = GetInfo(id);
		GameLogic.gameMode = GameMode.TWOTRACK;
		// Switches the player's score type to the goal-line kind for this mode.
		curInfo.OnStart();
		MonoSingleton<StageManager>.Instance.Init ();
		// Only one segment is built up front; EndReached builds the stage's next segment, in
		// order and starting over after the last, each time the spline ends.
		MonoSingleton<StageManager>.Instance.GenerateChallengeMap(stageList[id - 1].stageList, 1);
		MonoSingleton<StageManager>.Instance.ChangeOriginSize();
		
		GameInfo.LogEventChallengeBegin("TWOTRACK", id);
	}
	
	public void OnStart(){
		MonoSingleton<UI>.Instance.challengeReady.gameObject.SetActive (false);
		MonoSingleton<GameController>.Instance.gamestateReady.End();
	}
	
	public void OnEndReached(){
		Player.Instance.spline.onEndReached += EndReached;
	}
	
	public void EndReached()
	{
		dcUtil.Log("spline.onEndReached");
		// The next segment is generated before GetNextMap is asked for the map to follow, then the
		// follower restarts at its start.
		MonoSingleton<StageManager>.Instance.GenerateChallengeMap(stageList[curStageId - 1].stageList, 1);
		Player.Instance.spline.computer = MonoSingleton<StageManager>.Instance.GetNextMap ();
        Player.Instance.spline.Restart(0);
		
		Player.Instance.LevelUp();
	}
	
	public int GetStageListLength(){
		// No wrapping here, unlike stage mode: curStageId must lie between 1 and the layout count.
		return stageList[curStageId-1].stageList.Length;
	}
	
	public void SetSpeed(){
		// Speed comes straight from the table row; without a row, the speed stays as it was.
		if (curInfo != null) {
			Player.Instance.SetSpeed(curInfo.speed);
		}
	}
	
	public void CheckSuccess(){
		if (bComplete) {
			return;
		}
		
		// Won after passing the last segment: the BreakMove callback ends the game, while
		// OnComplete runs at once and sets bComplete.
		if (curInfo != null && Player.Instance.Track > GetStageListLength()) {
			Player.Instance.BreakMove(delegate() {
				MonoSingleton<GameController>.Instance.SetGameState(GameController.State.END);
				Player.Instance.tail.SetActive(false);
			});
			OnComplete();
		}
	}
	
	public void CheckTimer(){
		if (bComplete) {
			return;
		}
		if (curInfo != null && curInfo.time > 0) {
			timer += Time.deltaTime;
			// Truncated countdown: a limit of 30 with 12.7 s elapsed shows 17.
			MonoSingleton<UI>.Instance.ingame.challengeSec.text = string.Format("{0}", (int)(curInfo.time - timer));
			if (timer > curInfo.time) {
				MonoSingleton<GameLogic>.Instance.Dead(false);
				MonoSingleton<UI>.Instance.challengeFail.textFail.text = "超时";
			}
		}
	}
	
	public void OnComplete(){
		dcUtil.Log("OnComplete");
		bComplete = true;
		Player.Instance.BecomeInvincible (false, 3);
		Camera.main.GetComponent<GrayScale>().ScaleAmount = 1f;
		
		MonoSingleton<UI>.Instance.challengeComplete.Show ();
		MonoSingleton<UI>.Instance.ingame.gameObject.SetActive (false);
		
		MonoSingleton<GameInfo>.Instance.IncreaseGameStat(GameInfo.STAT_CLEARCLASSIC, 1);
		
		DG.Tweening.DOTween.Sequence().AppendInterval(1.5f)
		.AppendCallback(() => {
			StartCoroutine(GoToMain());
		});
		
		// Persists the clear flag so IsCleared and GetClearCount see it on later runs.
		curInfo.AsClear();
		MonoSingleton<GameInfo>.Instance.ForceAds = true;
		GameController.bShowChallenge = true;
		Player.Instance.ShowChallengeCompleteFx ();
		GameInfo.LogEventChallengeComplete("TWOTRACK", curStageId);

		// With the challenge map in use, the stored last challenge stage becomes one past
		// StageManager's current one.
		if (GameInfo.Instance.UseChallengeMap)
		{
			GameInfo.Instance.UpdateLastChallengeStage (StageManager.Instance.challengeLastStage + 1);
		}
	}
	
	IEnumerator GoToMain(){
		yield return new WaitForSeconds (1f);
		OnGoMain ();
		StopCoroutine ("GoToMain");
	}
	/// <summary>
	/// Unlike stage mode, failing here has no carried score to reset.
	/// </summary>
	public void OnFail(){
		MonoSingleton<UI>.Instance.challengeFail.Show();
	}
	
	public void OnGoMain(){
		MonoSingleton<UI>.Instance.fade.gameObject.SetActive (true);
		MonoSingleton<GameController>.Instance.SetGameState(GameController.State.END);
		Player.Instance.spline.followSpeed = 0;
		MonoSingleton<GameController>.Instance.gamestateEnd.OnGoMain();
		GameController.bShowChallenge = true;
		
		if (!bComplete) {
			GameInfo.LogEventChallengeFail("TWOTRACK", curStageId);
		}
	}
	public void OnRevive(){
		timer = 0;
		MonoSingleton<UI>.Instance.challengeFail.textFail.text = "失败";
				
		GameInfo.LogEventChallengeRevive("TWOTRACK", curStageId);
		
		UIChallenge.prevStageId = 0;
	}
	
	
	public int GetTableCount() {
		return table.Count;
	}
	
	/// <summary>
	/// Counts rows whose PlayerPrefs clear flag is 1, so the result is between 0 and 15.
	/// </summary>
	public int GetClearCount(){
		int cnt = 0;
		foreach (var item in table) {
			if (item.Value.IsCleared()){
				cnt++;
			}
		}
 
		return cnt;
	}
	
	public bool HasNewStage() {
		// Key shared with StageModeManager; both tables have 15 rows, so one SetShowedStage call
		// covers both lists.
		return PlayerPrefs.GetInt ("TWOTRACKLIST_SHOWED", 0) < GetTableCount();
	}
	
	public void SetShowedStage() {
		PlayerPrefs.SetInt ("TWOTRACKLIST_SHOWED",  GetTableCount());
	}
}
