/*
 * A scene-wide registry of serialized panels and popups, reached through UI.Instance. In Awake,
 * the cohort string from DalmevanSauce decides which variant fills the shared slots. An alternate
 * object is copied over the default ready, challengeMap, challengeReady or challengeComplete slot,
 * so code that reads those fields gets the variant without checking the cohort itself.
 */
using UnityEngine;

public class UI : MonoSingleton<UI>
{
    [Space(10)]
	public UIReady ready;
    public UIReady readyNew;
    public UIReady ready_BestScoreUIClassic;
    public UISimpleReady simpleReady;
	public UIInGame ingame;
	public UIEnd end;
	public UIRevive revive;
	public UITutorial tutorial;
	public UIPause pause;
    public UISkin skin;
    public UISkin skinTest;
    public UISkinNew skinNew;
    public UIRoad road;
    public UITail tail;
    public UIChallenge challenge;
    public UIChallengeReady challengeReady;
    public UIChallengeReady challengeReadyNew;
    public UIChallengeComplete challengeComplete;
    public UIChallengeComplete challengeCompleteNew;
    public UIChallengeFail challengeFail;
    public UIChallengeMap challengeMap;
    public UIChallengeMap challengeMapMixed;
    public UIChallengeMap challengeMap_Race;
    public UIChallengeMap challengeMapNEW;
    public UIFade fade;
    public Canvas blockTouch;
	public UIEffect effect;
    public UIWheelOfFortune wheelOfFortune;
    public MsgBox noticePopup;
    public MsgBox msgPopup;
    public UISkinConditionPopup skinPopup;
    public UISkinConditionPopup buySkinPopup;
    public UIPopupChallengeStart challengeStartPopup;
    public UIPopupChallengeStart challengeMapStartPopup;
    public MsgBox ratePopup;
    public UISkinConditionPopup skinAlarmPopup;
    public UISkinConditionPopup skinAlarmPopupTest;   
    public UIPopupBuyHeart buyHeartPopup;
    public UIPopupBuyCoin buyCoinPopup;
    public UIPopupDailyHiddenSkin dailyHiddenSkinPopup;
    public UIPopupTryChallenges tryChallengePopup;
    public UIShopPopup shopPopup;
    public UIShopPopup newShopPopup;
    [Space(10)]
    public UINotice noticeBanner;

    public void Awake()
    {
    	// At most one branch applies, and an unmatched cohort keeps the inspector defaults. The
    	// swap runs in Awake so it is done before other components read these fields in Start or
    	// later.
    	if (DalmevanSauce.GetPlayerCohort() == "CHANGE_UI_SKIN")
    	{
    		ready = readyNew;
            challengeMap = challengeMapNEW;
            challengeReady = challengeReadyNew;
        }
        else if(DalmevanSauce.GetPlayerCohort() == "BEST_SCORE:UI_CLASSIC")
        {
            ready = ready_BestScoreUIClassic;
        }
        else if(DalmevanSauce.GetPlayerCohort() == "NEW_WIN_SCREEN")
        {
            challengeComplete = challengeCompleteNew;
        }
    }
}
