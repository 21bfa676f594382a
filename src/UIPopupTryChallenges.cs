/*
 * Walks the challenge list in order and finds the first mode whose manager reports a new stage. It
 * then offers that mode through the inherited message box; if no mode has one, nothing is shown.
 */
using UnityEngine;

public class UIPopupTryChallenges : MsgBox {
	public void ShowPopup() {
		MyDebug.Log ("kiro--UIPopupTryChallenges--ShowPopup");
		// 能否解锁新关卡.
		GameMode	mode = GameMode.CLASSIC;
		bool	canOpenChallenge = false;
		string	content = "试下速度模式!";
		for( int i = 0; i < MonoSingleton<UI>.Instance.challenge.challengeList.Length; i++ ) {
			switch( MonoSingleton<UI>.Instance.challenge.challengeList[i].mode ) {
			case GameMode.CLASSIC: {
				if( MonoSingleton<ClassicManager>.Instance.HasNewStage() ) {
					canOpenChallenge = true;
					mode = GameMode.CLASSIC;
					content = "试下经典模式!";
				}	break; }

			case GameMode.SPEED: {
				if( MonoSingleton<SpeedManager>.Instance.HasNewStage() ) {
					canOpenChallenge = true;
					mode = GameMode.SPEED;
					content = "试下速度模式!";
				}	break; }

			case GameMode.WORD: {
				if( MonoSingleton<WordManager>.Instance.HasNewStage() ) {
					canOpenChallenge = true;
					mode = GameMode.WORD;
					content = "试下世界模式!";
				}	break; }
			}
			
			// The loop stops at the first match, so list order decides which mode is offered, and
			// mode and content keep that entry's values.
			if( canOpenChallenge ) {
				break;
			}
		}		

		if( !canOpenChallenge ) {
			return;
		}

		// Only the left-yes callback does anything: it opens the challenge screen on the chosen
		// mode. Passing null leaves the other choice with no action.
		Show( content, ()=>{ // Left-Yes.
			MonoSingleton<UI>.Instance.challenge.Show( mode );
		}, null);
	}
}
