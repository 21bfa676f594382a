/*
 * Runs the endless stage mode. The persisted stage id picks a layout from stageList, wrapping past
 * its end, and a row from the static table. StartMission builds the layout, and per-frame checks
 * end the run when the last segment is passed or the time runs out. OnComplete advances
 * LastStageId and stores the running score, so the next StartMission resumes from both, while
 * OnFail zeroes the stored score. The static bClearLastGame flag is set on completion and cleared
 * by OnStart and OnFail, and it decides whether SetSpeed may change the player's speed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Dreamteck.Splines;

public class StageModeManager : MonoSingleton<StageModeManager>{
	/// <summary>
	/// Stored in PlayerPrefs, so the stage reached survives restarts; it is 1 when nothing has been
	/// saved yet.
	/// </summary>
	public int LastStageId {
		get { return PlayerPrefs.GetInt("LastStageModeId", 1); }
		set { PlayerPrefs.SetInt("LastStageModeId", value); }
	}
	
	/// <summary>
	/// Score carried from one cleared stage into the next; StartMission loads it into GameInfo and
	/// OnFail resets it to 0.
	/// </summary>
	public int StageModeScore {
		get { return PlayerPrefs.GetInt("StageModeScore", 0); }
		set { PlayerPrefs.SetInt("StageModeScore", value); }
	}
	
	/// <summary>
	/// Rows exist only for ids 1 to 15; GetInfo returns null for later ids, which leaves curInfo
	/// null and turns CheckTimer into a no-op.
	/// </summary>
	static Dictionary<int, StageModeTable> table = new Dictionary<int, StageModeTable>() {
		//int key, int type, int value, int speed, int time
		{ 1, new StageModeTable(1, 1, 20, 70, 0) },
		{ 2, new StageModeTable(2, 2, 20, 70, 0) },
		{ 3, new StageModeTable(3, 3, 230, 70, 25) },
 
		{ 4, new StageModeTable(4, 4, 10, 75, 0) },
		{ 5, new StageModeTable(5, 1, 15, 75, 0) },
		{ 6, new StageModeTable(6, 2, 100, 75, 0) },
		{ 7, new StageModeTable(7, 3, 170, 80, 30) },
		{ 8, new StageModeTable(8, 4, 11, 80, 0) },
		{ 9, new StageModeTable(9, 1, 30, 80, 0) },
		{ 10, new StageModeTable(10,2, 250, 80, 0) },
		{ 11, new StageModeTable(11,3, 190, 80, 30) },
		{ 12, new StageModeTable(12,4, 12, 80, 0) },
		{ 13, new StageModeTable(13,1, 20, 80, 0) },
		{ 14, new StageModeTable(14,2, 170, 80, 0) },
		{ 15, new StageModeTable(15,3, 150, 70, 35) },
	};
 
	public StageInfo[] stageList;
	public SplineComputer stageEnd;
 
	[SerializeField]
	public static bool bClearLastGame = false;
	
	public int curStageId;
	public StageModeTable curInfo;
	private float timer;
	public bool bComplete = false;
	
	public const float RoadWidth = 1.1f;
	
	public StageModeTable GetInfo(int id){
		StageModeTable info;
		if(!table.TryGetValue (id, out info)) {
			return null;
		}
			
		return info;
	}
	
	/// <summary>
	/// Wraps the id over stageList, so stages beyond its length reuse earlier layouts: with 10
	/// layouts, id 12 gives index 1, the layout of stage 2.
	/// </summary>
	public StageInfo GetStageInfo(int id){
		int key = (id-1) % stageList.Length;
		return stageList[key];
	}
	
	public void StartMission(){
		int stageId = LastStageId;
		
		bComplete = false;
		timer = 0;
		curStageId = stageId;
		curInfo = GetInfo(stageId);
		GameLogic.gameMode = GameMode.STAGEMODE;
		// Restoring the saved score lets points accumulate across consecutive cleared stages.
		MonoSingleton<GameInfo>.Instance.Score = StageModeScore;
		
		StageInfo stageInfo = GetStageInfo(stageId);
		if (stageInfo != null) {
			MonoSingleton<StageManager>.Instance.Init ();
			// The count passed is the layout's full length, not the single segment the challenge
			// modes pass.
			MonoSingleton<StageManager>.Instance.GenerateChallengeMapImmediately(stageInfo.stageList, stageInfo.stageList.Length);
			MonoSingleton<StageManager>.Instance.ChangeOriginSize();
			MonoSingleton<StageManager>.Instance.GenerateStageEndImmediately(stageEnd);
		}
	}
	
	public void OnStart(){
		MonoSingleton<UI>.Instance.ingame.panelTapToStart.SetActive (false);
		
		// Must be cleared before SetSpeed, which returns early while this flag is set.
		bClearLastGame = false;
		SetSpeed();
		Player.Instance.tail.SetActive(true);
 
		MonoSingleton<GameController>.Instance.SetGameState(GameController.State.PLAYING);
	}
	
	public void OnEndReached(){
		// Each call adds another subscription, and EndReached then runs once per subscription
		// every time the spline ends.
		Player.Instance.spline.onEndReached += EndReached;
	}
	
	public void EndReached()
	{
		dcUtil.Log("spline.onEndReached");
		// Switches the follower onto the next built map and restarts it at its beginning.
		Player.Instance.spline.computer = MonoSingleton<StageManager>.Instance.GetNextMap (); Player.Instance.spline.Restart(0);
		Player.Instance.LevelUp();
	}
	
	public int GetStageListLength(){
		StageInfo stageInfo = GetStageInfo(curStageId);
		if (stageInfo != null) {
			return stageInfo.stageList.Length;
		}
		
		// Fallback when the layout entry is null, so the Track comparison and the progress
		// division still get a nonzero length.
		return 1;
	}
	
	public void SetSpeed(){
		dcUtil.Log("StageMode.SetSpeed");
 
		// Set by OnComplete, so once a stage is cleared the speed is left untouched until OnStart
		// or OnFail clears the flag.
		if (bClearLastGame) {
			return;
		}
		
		StageInfo stageInfo = GetStageInfo(curStageId);
		if (stageInfo != null) {
			int speed = stageInfo.speed;
			// Wrapped stages run faster: with 15 layouts, stage 16 replays layout 1 at speed 100
			// instead of that layout's speed.
			if (curStageId > stageList.Length) {
				speed = 100;
			}
 
			Player.Instance.SetSpeed(speed);
		}
	}
	
	public void CheckSuccess(){
		if (bComplete) {
			return;
		}
		
		// A Track past the layout's length means every segment has been passed, for example Track
		// 5 on a 4-segment layout.
		if (Player.Instance.Track > GetStageListLength ()) {
			Player.Instance.BreakMove(delegate() {
				MonoSingleton<GameController>.Instance.SetGameState(GameController.State.END);
				Player.Instance.tail.SetActive(false);
			});
			// Runs at once rather than inside the BreakMove callback, so bComplete is already set
			// for the next frame's check.
			OnComplete();
		}
	}
	
	public void CheckTimer(){
		if (bComplete) {
			return;
		}
		if (curInfo != null && curInfo.time > 0) {
			timer += Time.deltaTime;
			// Shows the remaining whole seconds, truncated: a limit of 25 with 3.4 s elapsed shows
			// 21.
			MonoSingleton<UI>.Instance.ingame.challengeSec.text = string.Format("{0}", (int)(curInfo.time - timer));
			if (timer > curInfo.time) {
				MonoSingleton<GameLogic>.Instance.Dead(false);
				MonoSingleton<UI>.Instance.challengeFail.textFail.text = "超时";
			}
		}
	}
	
	public void OnDead(){
		
	}
	
	public void OnComplete(){
		dcUtil.Log("OnComplete");
		bComplete = true;
		// Advancing here means the next StartMission loads the following stage.
		LastStageId++;
		Player.Instance.BecomeInvincible (false, 3);
		Camera.main.GetComponent<GrayScale>().ScaleAmount = 1f;
		
		MonoSingleton<UI>.Instance.challengeComplete.Show ();
		MonoSingleton<UI>.Instance.ingame.gameObject.SetActive (false);
		StageModeScore = (int)MonoSingleton<GameInfo>.Instance.Score;
		MonoSingleton<GameInfo>.Instance.UpdateBestScore();
		
		MonoSingleton<GameInfo>.Instance.IncreaseGameStat(GameInfo.STAT_CLEARCLASSIC, 1);
		
		// Returns to the main screen 2.5 s after completion: 1.5 s here plus the 1 s wait in
		// GoToMain.
		DG.Tweening.DOTween.Sequence().AppendInterval(1.5f)
		.AppendCallback(() => {
			StartCoroutine(GoToMain());
		});
		
		MonoSingleton<GameInfo>.Instance.ForceAds = true;
		bClearLastGame = true;
		Player.Instance.ShowChallengeCompleteFx ();
		GameInfo.LogEventChallengeComplete("CLASSIC", curStageId);
		
	}
	
	IEnumerator GoToMain(){
		yield return new WaitForSeconds (1f);
		OnGoMain ();
		StopCoroutine ("GoToMain");
	}
	public void OnFail(){
		MonoSingleton<UI>.Instance.challengeFail.ShowStageMode();
		// A failure loses the points carried over from earlier stages.
		StageModeScore = 0;
		bClearLastGame = false;
	}
	
	public void OnGoMain(){
		MonoSingleton<UI>.Instance.fade.gameObject.SetActive (true);
		MonoSingleton<GameController>.Instance.SetGameState(GameController.State.END);
		Player.Instance.spline.followSpeed = 0;
		MonoSingleton<GameController>.Instance.gamestateEnd.OnGoMain();
		
		if (!bComplete) {
			GameInfo.LogEventChallengeFail("CLASSIC", curStageId);
		}
	}
	
	public void OnRevive(){
		// Restarting the timer gives a revived run the full time limit again.
		timer = 0;
		MonoSingleton<UI>.Instance.challengeFail.textFail.text = "失败";
				
		GameInfo.LogEventChallengeRevive("CLASSIC", curStageId);
		
		UIChallenge.prevStageId = 0;
	}
	
	
	public int GetTableCount() {
		return table.Count;
	}
	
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
		// Shares its PlayerPrefs key with TwoTrackManager, and both tables hold 15 rows, so
		// marking either list as shown affects both.
		return PlayerPrefs.GetInt ("TWOTRACKLIST_SHOWED", 0) < GetTableCount();
	}
	
	public void SetShowedStage() {
		PlayerPrefs.SetInt ("TWOTRACKLIST_SHOWED",  GetTableCount());
	}

	public int BallScore() {
		// Points per ball grow with stage and combo: stage 7 with combo 3 gives 7 + 2 * 3 = 13.
		return curStageId + Mathf.CeilToInt(curStageId/5f) * Player.Instance.ComboCount;
	}
	
	public void UpdateProgress() {
		if (Player.Instance.Track > 0) {
			// Completed segments plus the fraction of the current one, over the segment count:
			// Track 2 at 50% of a 4-segment layout fills 1.5 / 4 = 0.375.
			float fill = (float)((Player.Instance.Track -1) + Player.Instance.spline.clampedPercent) / GetStageListLength();
			MonoSingleton<UI>.Instance.ingame.stageModeProgress.fillAmount = fill;
		}
		
	}
}
