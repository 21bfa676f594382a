/*
 * Runs the ready screen before a run. Begin skips the fade-in only on its first call while the app
 * runs, using the static bShowFade, then shows the ready UI and the cross promotion. End counts a
 * started game and moves to the in-game state. This happens at once, or after a 1.5 s camera
 * animation sequence for one cohort in endless mode when play is not restarting immediately.
 */
using DG.Tweening;

public class GameStateReady : GameState
{
    public static bool bShowFade = false;
    private bool bChallengeLoaded = false;

    public override void Begin()
    {
        if(!bShowFade){
            bShowFade = true;
        }else{
            UI.Instance.fade.In(0.5f);    
        }
        UI.Instance.ready.gameObject.SetActive(true);
        UI.Instance.ready.Show();
       

        DalmevanSauce.ShowCrossPromo(null, null);
    }

    public override void End()
    {
       

        if (DalmevanSauce.GetPlayerCohort() == "CHANGE_UI_SKIN" && GameLogic.gameMode == GameMode.ENDLESS && !GameController.bBeginImmediately)
        {

            Sequence seq = DOTween.Sequence();

            seq.AppendCallback(delegate
            {
                Player.Instance.StopBallAnimation();
                Player.Instance.ShowCameraAnimation();
                UI.Instance.ready.gameObject.SetActive(false);
                StageManager.Instance.HideCrossPromoAndUIBtns();
            });

            seq.AppendInterval(1.5f);
            seq.AppendCallback(delegate
            {
                Player.Instance.StopCameraAnimation();
                Player.Instance.PlaySkinAnimation();
                // nextState is set inside the delayed callback, just before base.End, so the state
                // change and the play counters wait until the camera animation finishes.
                nextState = GameController.Instance.gamestateInGame;
                DalmevanSauce.OnGameStarted();
                // GameStateEnd.End tests this PlayCount for the first play and for every third
                // play.
                GameInfo.PlayCount++;
                GameInfo.Instance.IncreaseGameStat(GameInfo.STAT_PLAYGAMES, 1);
                GameLogic.Instance.SetOnEndReached();
                if (GameLogic.gameMode == GameMode.ENDLESS)
                    GameInfo.TryChallengeCounter++;
                base.End();

            });
        }
        else
        {
            UI.Instance.ready.gameObject.SetActive(false);
            nextState = GameController.Instance.gamestateInGame;
            Player.Instance.PlaySkinAnimation();
            DalmevanSauce.OnGameStarted();
            GameInfo.PlayCount++;
            GameInfo.Instance.IncreaseGameStat(GameInfo.STAT_PLAYGAMES, 1);
            GameLogic.Instance.SetOnEndReached();
            if (GameLogic.gameMode == GameMode.ENDLESS)
                GameInfo.TryChallengeCounter++;
            base.End();
        }


    }

}
