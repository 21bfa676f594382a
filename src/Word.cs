/*
 * Runs the word challenge, where a stage shows a word and the run is won by picking up each of its
 * letters. StartMission splits the stage's word into one-letter slots. GainWord fills the first
 * empty slot matching a picked-up letter and refreshes the text, and CheckClear calls OnComplete
 * once every slot is filled. WordTable rows supply speed, titles and a PlayerPrefs clear flag, and
 * WordManager builds one segment per spline end. OnComplete plays a timed sequence that ends the
 * game 3.5 s after the last letter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Dreamteck.Splines;
 
/// <summary>
/// Every row in WordManager's table uses type 1, whose description template has no placeholders, so
/// value and time never appear.
/// </summary>
public class WordTable : ChallengeInfo {
	public int key;
	public int type;
	public int value;
	public int speed;
	public int time;
 
	public WordTable(int _key, int _type, int _value, int _speed, int _time ){
		key = _key;
		type = _type;
		value = _value;
		speed = _speed;
		time = _time;
	}
 
 
	public static string[] missionDesc = new string[] {
		"",
		"完成世界",
		" {0} 分",
		"{0} 分 \n少于 {1}秒",
		"改变球的颜色\n {0} 次"
	};
 
	public override string GetDesc () {
		// Picks the template by type and fills {0} with value and {1} with time; a type past the
		// template count gives an empty string.
		if (missionDesc.Length > type) {
			return String.Format(missionDesc[type], value, time);
		} else {
			return "";
		} 
	}
 
	public override string GetTitle (){
		return string.Format("Word {0}", key);
	}
	
	public override string GetTitle (int number){
		return string.Format("Word {0}", number);
	}
	
	public override string GetSubTitle(){
		// The subtitle is the stage's word, or empty when the key has no layout.
		WordStageInfo info = MonoSingleton<WordManager>.Instance.GetStageInfo (key);
		if (info != null) {
			return info.word;
		}
		
		return "";
	}
	
	public void OnStart(){
		Player.Instance.scoreType = Player.ScoreType.WORD;
	}
	
	public bool CheckSuccess(){
		// Always false, so WordManager's CheckSuccess never completes a run; completion comes from
		// CheckClear.
		return false;
	}
	
	public void AsClear(){
		PlayerPrefs.SetInt(string.Format("WORD_{0}", key), 1);
	}
	
	public override bool IsCleared(){
		return PlayerPrefs.GetInt(string.Format("WORD_{0}", key),0) == 1;
	}
}

public class WordManager : MonoSingleton<WordManager>{
	/// <summary>
	/// Fifteen rows, all type 1 with no time limit; speed rises from 75 to 90 in steps.
	/// </summary>
	static Dictionary<int, WordTable> table = new Dictionary<int, WordTable>() {
		//int key, int type, int value, int speed, int time
		{ 1, new WordTable(1, 1, 1, 75, 0) },
		{ 2, new WordTable(2, 1, 1, 75, 0) },
		{ 3, new WordTable(3, 1, 1, 75, 0) },
		{ 4, new WordTable(4, 1, 1, 75, 0) },
		{ 5, new WordTable(5, 1, 1, 75, 0) },
		
		{ 6, new WordTable(6, 1, 1, 80, 0) },
		{ 7, new WordTable(7, 1, 1, 80, 0) },
		{ 8, new WordTable(8, 1, 1, 80, 0) },
		{ 9, new WordTable(9, 1, 1, 80, 0) },
		{ 10, new WordTable(10,1, 1, 80, 0) },
		
		{ 11, new WordTable(11,1, 1, 85, 0) },
		{ 12, new WordTable(12,1, 1, 85, 0) },
		{ 13, new WordTable(13,1, 1, 85, 0) },
		{ 14, new WordTable(14,1, 1, 85, 0) },
		{ 15, new WordTable(15,1, 1, 90, 0) },
	};
 
	public WordStageInfo[] stageList;
	
	public int curStageId;
	public WordTable curInfo;
	private float timer;
	public bool bComplete = false;
	
	public GameObject[] characters;
	
	public string[] neededWord;
	/// <summary>
	/// Parallel to neededWord: each slot stays null until the letter at the same index is picked
	/// up.
	/// </summary>
	string[] gainedWord;
	
	
	public WordTable GetInfo(int id){
		WordTable info;
		if(!table.TryGetValue (id, out info)) {
			return null;
		}
			
		return info;
	}
	
	public WordStageInfo GetStageInfo(int id){
		// Returns null for ids outside 1 to the layout count rather than throwing.
		if (stageList.Length < id || id <= 0) {
			return null;
		}
		
		return stageList[id-1];
	}
	
	public void StartMission(int id){
		dcUtil.Log ("WordManager.StartMission");
		dcUtil.Log (id);
		if (stageList.Length < id) {
			return;
		}
		
		// Word runs start from zero, unlike stage mode, which restores a saved score.
		MonoSingleton<GameInfo>.Instance.Score = 0;
		bComplete = false;
		curStageId = id;
		curInfo = GetInfo(id);
		GameLogic.gameMode = GameMode.WORD;
		curInfo.OnStart();
		MonoSingleton<StageManager>.Instance.Init ();
		MonoSingleton<StageManager>.Instance.GenerateChallengeMap(stageList[id - 1].stageList, 1);
		GameInfo.LogEventChallengeBegin("WORD", id);
		
		WordStageInfo stageInfo = GetStageInfo(id);
		if (stageInfo != null) {
			neededWord = new string[stageInfo.word.Length];
			gainedWord = new string[stageInfo.word.Length];
			// One slot per UTF-16 character: the word CAT gives C, A, T, and gainedWord starts as
			// three nulls.
			for(int i=0; i<stageInfo.word.Length; i++) {
				neededWord[i] = stageInfo.word.Substring(i, 1);
				dcUtil.Log(neededWord[i]);
			}
		}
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
		MonoSingleton<StageManager>.Instance.GenerateChallengeMap(stageList[curStageId - 1].stageList, 1);
		Player.Instance.spline.computer = MonoSingleton<StageManager>.Instance.GetNextMap ();
        Player.Instance.spline.Restart(0);
		
		Player.Instance.LevelUp();
	}
	
	public void SetSpeed(){
		if (curInfo != null) {
			Player.Instance.SetSpeed(curInfo.speed);
		}
		
		// Also redraws the word display so it matches the freshly reset slots.
		UpdateIngameUI();
	}
	
	public void CheckSuccess(){
		if (bComplete) {
			return;
		}
		
		if (curInfo != null){
			if (curInfo.CheckSuccess()){
				OnComplete();
				return;
			}
			
			// The timer runs only while the row has not succeeded; current rows have time 0, so it
			// does nothing for them.
			CheckTimer();			
		}
	}
	
	public void CheckTimer(){
		if (bComplete) {
			return;
		}
		if (curInfo != null && curInfo.time > 0) {
			timer += Time.deltaTime;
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
		Player.Instance.BecomeInvincible (false, 5);
		
		MonoSingleton<GameInfo>.Instance.IncreaseGameStat(GameInfo.STAT_CLEARCLASSIC, 1);
		
		// Timeline after a win: at 1.5 s the word text pulses to 1.5x and back within 0.2 s, at 2
		// s the gray effect and complete panel show, and at 3.5 s the game ends and the player
		// stops.
		DG.Tweening.DOTween.Sequence().AppendInterval(1.5f)
		.AppendCallback(() => {
			DOTween.Sequence()
			.Append(MonoSingleton<UI>.Instance.ingame.wordText.rectTransform.DOScale(1.5f, 0.1f))
			.Append(MonoSingleton<UI>.Instance.ingame.wordText.rectTransform.DOScale(1.0f, 0.1f));
		})
		.AppendInterval(0.5f)
		.AppendCallback(() =>
		{
			Camera.main.GetComponent<GrayScale>().ScaleAmount = 1f;
        
			MonoSingleton<UI>.Instance.challengeComplete.Show();
			MonoSingleton<UI>.Instance.ingame.gameObject.SetActive(false);
		})
		.AppendInterval(1.5f)
		.AppendCallback(() => {
			MonoSingleton<GameController>.Instance.SetGameState(GameController.State.END);
			Player.Instance.BreakMove(null);
		});
		
		// Checked before AsClear, so bChallengeClear is raised only on the first clear of this
		// row.
		if (!curInfo.IsCleared()) {
			MonoSingleton<StageManager>.Instance.bChallengeClear = true;
		}
		curInfo.AsClear();
		MonoSingleton<GameInfo>.Instance.ForceAds = true;
		GameController.bShowChallenge = true;
		Player.Instance.ShowChallengeCompleteFx ();
		GameInfo.LogEventChallengeComplete("WORD", curStageId);
		
		if (MonoSingleton<GameInfo>.Instance.UseChallengeMap) {
			MonoSingleton<GameInfo>.Instance.UpdateLastChallengeStage (MonoSingleton<StageManager>.Instance.challengeLastStage+1);
		}
	}
	
	IEnumerator GoToMain(){
		yield return new WaitForSeconds (1f);
		OnGoMain ();
		StopCoroutine ("GoToMain");
	}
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
			GameInfo.LogEventChallengeFail("WORD", curStageId);
		}
	}
	public void OnRevive(){
		timer = 0;
		MonoSingleton<UI>.Instance.challengeFail.textFail.text = "失败";
				
		GameInfo.LogEventChallengeRevive("WORD", curStageId);
		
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
		
	public GameObject GetWordModel(string character){
		// Linear search by GameObject name that skips empty entries; returns null when no model
		// has that name.
		for(int i=0; i<characters.Length; i++) {
			GameObject model = characters[i];
			if (model == null)
				continue;
				
			if (model.name == character) {
				return model;
			}
		}
		
		return null;
	}
	
	public void GainWord(string character){
		int index = -1;
		// Fills the first matching slot that is still empty: for TOOT, the first O fills index 1
		// and the second fills index 2.
		for(int i=0; i<neededWord.Length; i++) {
			if (neededWord[i] == character) {
				index = i;
				if (gainedWord[i] == null) {
					gainedWord[i] = character;
					AnimationGainWord(character, i, delegate() {UpdateIngameUI();});
					CheckClear();
					return;
				}
			}
		}
		
		// Reached when every matching slot is already filled: the letter still animates at the
		// last matching index, with no UI refresh or clear check. A letter that is not in the word
		// does nothing.
		if (index > -1) {
			AnimationGainWord(character, index, delegate() {});
		}
	}
	
	public void AnimationGainWord(string character, int index, Action callback){
		Player.Instance.ShowGainWord (character, index, callback);
	}
	
	
	public void UpdateIngameUI(){
		MonoSingleton<UI>.Instance.ingame.wordText.text = "";
		for(int i=0; i<neededWord.Length; i++) {
			// Gained letters are wrapped in a gray rich-text color tag and the rest are shown
			// plain; for CAT with A gained, only the A is tagged.
			if (neededWord[i] == gainedWord[i]) {
				MonoSingleton<UI>.Instance.ingame.wordText.text += string.Format("<color='#4D4D4DFF'>{0}</color>", neededWord[i]);
			} else {
				MonoSingleton<UI>.Instance.ingame.wordText.text += neededWord[i];
			}
		}
	}
	
	public bool CheckClear() {
		// Only called right after a slot is filled, so OnComplete fires once, when the last empty
		// slot is filled.
		for(int i=0; i<neededWord.Length; i++) {
			if (neededWord[i] != gainedWord[i]) {
				return false;
			}
		}
		
		OnComplete();
		return true;
	}
	
	public bool HasNewStage() {
		// Uses its own key, separate from the list shared by stage mode and two-track.
		return PlayerPrefs.GetInt ("WORDMODELIST_SHOWED", 0) < GetTableCount();
	}
	
	public void SetShowedStage() {
		PlayerPrefs.SetInt ("WORDMODELIST_SHOWED",  GetTableCount());
	}
 }
