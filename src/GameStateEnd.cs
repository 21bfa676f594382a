/*
 * Handles the end of a run. Begin shows the banner only if the static ShowBanner flag is not yet
 * set, then records the result: endless mode saves bests, shows the end screen and reports the
 * score, while other modes pass the failure to their manager. End awards stars, cleans up and
 * reloads the active scene instead of calling base.End. OnTryAgain and OnGoMain set the static
 * flag that GameStateReady.End reads. The rewarded video, stored life and coin revive paths all
 * meet in Revive, which resumes play in the same scene through the in-game state.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameStateEnd : GameState
{
    public override void Begin()
    {
        
        if (!GameInfo.ShowBanner)
        {
            GameInfo.ShowBanner = true;
            DalmevanSauce.ShowBanner();
        }


        // Modes not named below record nothing here. Stage mode also updates the best score before
        // its manager handles the failure.
        if (GameLogic.gameMode == GameMode.ENDLESS)
        {
            GameInfo.Instance.UpdateBestScore();
            GameInfo.Instance.UpdateBestTrack();
            UI.Instance.end.Show();
            GameInfo.LogEventRoadScore(Player.Instance.Track);
            GameInfo.LogEventGetPoint((int)GameInfo.Instance.Score);
            GameCenter.ReportScore((int)GameInfo.Instance.Score);
        }

        else if (GameLogic.gameMode == GameMode.CLASSIC)
            ClassicManager.Instance.OnFail();
        else if (GameLogic.gameMode == GameMode.SPEED)
            SpeedManager.Instance.OnFail();
        else if (GameLogic.gameMode == GameMode.RACE)
            RaceManager.Instance.OnFail();
        else if (GameLogic.gameMode == GameMode.WORD)
            WordManager.Instance.OnFail();
        else if (GameLogic.gameMode == GameMode.TWOTRACK)
            TwoTrackManager.Instance.OnFail();
        else if (GameLogic.gameMode == GameMode.STAGEMODE)
        {
            GameInfo.Instance.UpdateBestScore();
            StageModeManager.Instance.OnFail();
        }
    }

    public override void End()
    {
        MyDebug.Log("lordetec--GameStateEnd--End==" + GameLogic.gameMode+ "人数："+GameInfo.PlayCount);
        DalmevanSauce.OnGameFinished((int)GameInfo.Instance.Score);
        


        StageManager.Instance.Init();
        UI.Instance.ingame.minimap.OnRelease();

        if (GameLogic.gameMode == GameMode.ENDLESS)
        {
            // Endless mode pays one star per track reached and stage mode pays a flat 1. The other
            // modes pay no stars.
            GameInfo.Instance.Star += Player.Instance.Track;
            UI.Instance.end.gameObject.SetActive(false);
        }
        else if (GameLogic.gameMode == GameMode.RACE)
        {
            UI.Instance.challengeFail.gameObject.SetActive(false);
            RaceManager.Instance.ClearAIList();
        }
        else if (GameLogic.gameMode == GameMode.STAGEMODE)
        {
            GameInfo.Instance.Star += 1;
            UI.Instance.challengeFail.gameObject.SetActive(false);
        }
        else
        {
            UI.Instance.challengeFail.gameObject.SetActive(false);
        }

        // This holds on the 3rd, 6th and 9th play and so on. The PlayCount > 0 check keeps out 0,
        // where 0 % 3 is also 0.
        if (GameInfo.PlayCount > 0 && GameInfo.PlayCount % 3 == 0)
        {
            GameInfo.IsShowWheelOfFortune = true;
        }

        ObjectManager.Instance.HideAll();
        // Clearing DOTween kills every running tween, including ball movement. The delayed reload
        // sequences are built after this line, so they survive the clear.
        DOTween.Clear();

        bool isCheckAds = true;
        // ForceNoAds applies once: it skips the check for this end only and is then cleared. On
        // the first play, the two cohort values below turn the check back on regardless.
        if (GameInfo.Instance.ForceNoAds)
        {
            isCheckAds = false;
            GameInfo.Instance.ForceNoAds = false;
        }

        if (GameInfo.PlayCount == 1)
        {
            if (DalmevanSauce.GetPlayerCohort() == "Intertitial at the end of the first game played" || DalmevanSauce.GetPlayerCohort() == "Interstitial at launch + at the end of the first game played")
            {
                isCheckAds = true;
                dcUtil.Log("Intertitial at the end of the first game played");
            }
        }

        // Both branches reload the active scene, at once in endless mode and after a 0.5 s tween
        // interval in other modes. The only difference is whether fade Out or fade Show is called.
        if (isCheckAds)
        {
            MyDebug.Log("lordetec--GameStateEnd--Flag为true");
            UI.Instance.fade.Out();
            MyDebug.Log("On DalmevanSauce.ShowInterstitial Begin");

            if (GameLogic.gameMode == GameMode.ENDLESS)
            {
                dcUtil.Log("SceneManager.LoadScene - GameMode.ENDLESS");
                SceneManager.LoadScene(SceneManager.GetActiveScene().name);
            }
            else
            {
                Sequence seqForLoadScene = DOTween.Sequence();

                seqForLoadScene.AppendInterval(0.5f).AppendCallback(delegate
                {
                    dcUtil.Log("SceneManager.LoadScene - GameMode.OTHER");
                    SceneManager.LoadScene(SceneManager.GetActiveScene().name);
                });
            }
        }
        else
        {
            MyDebug.Log("lordetec--GameStateEnd--Flag为false");
            UI.Instance.fade.Show();
            if (GameLogic.gameMode == GameMode.ENDLESS)
            {
                SceneManager.LoadScene(SceneManager.GetActiveScene().name);
            }
            else
            {
                Sequence seqForLoadScene = DOTween.Sequence();

                seqForLoadScene.AppendInterval(0.5f).AppendCallback(delegate
                {
                    SceneManager.LoadScene(SceneManager.GetActiveScene().name);

                });
            }
        }
    }

    public void OnTryAgain()
    {
        // bBeginImmediately is static, so it outlives the scene reload that End performs.
        GameController.bBeginImmediately = true;
        this.End();
    }

    public void OnGoMain()
    {
        MyDebug.Log("lordetec--GameStateEnd--OnGoMain");
        GameController.bBeginImmediately = false;
        this.nextState = GameController.Instance.gamestateReady;
        this.End();
    }

    public void OnRevive()
    {
        MyDebug.Log("lordetec--GameStateEnd--OnRevive");

        // If no rewarded video is ready, or the video is not completed, the player goes to the
        // main screen instead of reviving.
        if (DalmevanSauce.IsRewardedVideoAvailable())
            DalmevanSauce.ShowRewardedVideo((bool isComplete) =>
            {
                if (isComplete) OnVideoComplete();
                else
                {
                    OnGoMain();
                }

            });
        else
        {
            OnGoMain();
        }
    }

    void OnVideoComplete()
    {
        Revive();
    }

    void Revive()
    {
        // Unlike End, Revive keeps the scene. It hides the mode's fail screen, lets the mode
        // manager undo the failure, revives the player and hands over to the in-game state through
        // base.End.
        GameInfo.Instance.IncreaseGameStat(GameInfo.STAT_USEREVIVE, 1);

        if (GameLogic.gameMode == GameMode.ENDLESS)
        {
            UI.Instance.end.gameObject.SetActive(false);
            GameInfo.LogEventRevive();
            GameInfo.LogEventRevive(Player.Instance.Track);
        }
        else if (GameLogic.gameMode == GameMode.CLASSIC)
        {
            UI.Instance.challengeFail.gameObject.SetActive(false);
            ClassicManager.Instance.OnRevive();
        }
        else if (GameLogic.gameMode == GameMode.SPEED)
        {
            UI.Instance.challengeFail.gameObject.SetActive(false);
            SpeedManager.Instance.OnRevive();
        }
        else if (GameLogic.gameMode == GameMode.RACE)
        {
            UI.Instance.challengeFail.gameObject.SetActive(false);
            RaceManager.Instance.OnRevive();
        }
        else if (GameLogic.gameMode == GameMode.WORD)
        {
            UI.Instance.challengeFail.gameObject.SetActive(false);
            WordManager.Instance.OnRevive();
        }
        else if (GameLogic.gameMode == GameMode.TWOTRACK)
        {
            UI.Instance.challengeFail.gameObject.SetActive(false);
            TwoTrackManager.Instance.OnRevive();
        }
        else if (GameLogic.gameMode == GameMode.STAGEMODE)
        {
            UI.Instance.challengeFail.gameObject.SetActive(false);
            StageModeManager.Instance.OnRevive();
        }

        Player.Instance.Revive();
        nextState = GameController.Instance.gamestateInGame;
        base.End();
    }

    public void OnBuyReviveLife()
    {
        MyDebug.Log("lordetec--GameStateEnd--OnBuyReviveLife复活购买心");

        // Stores the GameInfo object's name and the "OnPurchaseSuccess" method name in static
        // fields of one Java class, then calls the payment method on another. AndroidJavaClass
        // works only on Android, and each using block releases its class reference.
        using (AndroidJavaClass jc = new AndroidJavaClass("org.roid.purchase.PurchaseHelper"))
        {
            jc.SetStatic<string>("purchaseObject", GameInfo.Instance.gameObject.name);
            jc.SetStatic<string>("purchaseFunction", "OnPurchaseSuccess");
        }
        using (AndroidJavaClass jc = new AndroidJavaClass("org.roid.mio.billing.MioBillingManager"))
        {

            jc.CallStatic("payNew", "com.evtator.colorroad.buy_revive_life");

        }
    }

    public void OnBuyReviveLifeSuccess()
    {
        // A purchase adds 10 lives and refreshes the life count on whichever fail screen the
        // current mode uses.
        GameInfo.Instance.ReviveLife += 10;

        if (GameLogic.gameMode == GameMode.ENDLESS)
        {
            UI.Instance.end.ShowReviveLife();
        }
        else
        {
            UI.Instance.challengeFail.ShowReviveLife();
        }

        UI.Instance.noticePopup.Show("成功购买!");
    }

    public void OnReviveByLife()
    {
        // One life or 10 coins buys a revive. These checks keep either count from going below zero
        // here, and a popup shows when there is not enough.
        if (GameInfo.Instance.ReviveLife > 0)
        {
            GameInfo.Instance.ReviveLife--;
            Revive();
        }
        else
        {
            UI.Instance.noticePopup.Show("没有足够的生命");
        }
    }

    public void OnReviveByCoin()
    {
        if (GameInfo.Instance.Coin >= 10)
        {
            GameInfo.Instance.Coin -= 10;
            Revive();
        }
        else
        {
            UI.Instance.noticePopup.Show("金币不足");
        }
    }
}
