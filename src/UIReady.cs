/*
 * Drives the main ready screen. Show rebuilds its state on each entry: purchase buttons,
 * cohort-specific swaps, score and currency labels, notice badges, skin and race counters, and
 * button layout. It then either opens challenges or checks for new skins, and schedules the
 * tap-to-start panel. The button handlers play a click and route to popups, purchases, the
 * settings fan-out menu or the race start. Several branches depend on the player cohort string, so
 * behaviour differs per cohort even within a single method.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using TMPro;

using UnityEngine.UI;
using Color = UnityEngine.Color;
using UnityEngine.SceneManagement;

public class UIReady : MonoBehaviour {
    public GameObject panel;

	public GameObject	panelAndroid;		// not used.
	public GameObject	paneliOS;

    public GameObject[] settingAndroid;
    public GameObject[] settingIOS;
    private bool isSettingOn;
    public Image guideHand;
    public Image guideLine;
    public Text textScore;
    public Text textTrack;
    public Text textBest;
	public GameObject	bestIcon;
	public	TextMeshProUGUI	textNewBestScore;

    public GameObject panelGem;
    public Text textStar;
    public GameObject panelCoin;
    public Text textCoin;
	
	public	Toggle	vibrate;
	public	Toggle	sound;
	
	public	GameObject	fxComingSoon;
	public	Button		btnNoAds;
	public	Button		btnRestore;

    public Button btnNoAds_Android;
    public Button btnSetting;
    public Image imgPrivacyPolicy;

    //--- Challenge
    public Text textChallengeClearCount;
    public Text textChallengeMaxCount;
    public Image challengeNotice;
    public Image skinNotice;
    public Text textSkinUnlockCount;
    public Text textSkinMaxCount;

    public Button btnSkin;

    public Text textRaceLevel;
    public GameObject raceNotice;
    Sequence seqHandMove;
	
	public GameObject	btnAbTest;				// A/B테스트 단계 표시.

	public GameObject btnRace;
	public GameObject btnShop;
	public GameObject btnBuyHeart;
	public Button btnNoAdsInShop;
	public GameObject btnChallenge;
	
	public	Text	textRace;
	public	Text	textChallenge;
	
	public static bool bShowFirstInterstitial = false;
		// 1 stage 진입 후, Pause 화면에서 빠져 나올 때 전면광고 보여주기 위해 사용.
		// checking 후 false 설정.

    void Awake()
    {
        // This cohort replaces the shared challenge map with the mixed variant before any screen
        // uses it, and opens the challenge view on the classic mode at startup.
        string cohort = DalmevanSauce.GetPlayerCohort();

        if(cohort == "REDO_CHALLENGE_PROGRESSION")
        {
            MonoSingleton<UI>.Instance.challengeMap = MonoSingleton<UI>.Instance.challengeMapMixed;
            MonoSingleton<UI>.Instance.challenge.Show(GameMode.CLASSIC);
        }
    }

    public void Show()
    {
		paneliOS.SetActive( false );
		
        MyDebug.Log("kiro--UIReady--Show");
		// The no-ads buttons are hidden both by scale zero and by deactivation. A later tween or
		// SetActive alone would then not make them visible at full size.
		btnNoAds_Android.transform.localScale = Vector3.zero;
		btnNoAds_Android.gameObject.SetActive( false );
		btnNoAds.transform.localScale = Vector3.zero;
		btnNoAds.gameObject.SetActive( false );
		
		btnNoAdsInShop.gameObject.SetActive( false );
		btnNoAdsInShop.transform.localScale = Vector3.zero;

        // Runs before the rest of the setup, so premium players see the purchase buttons disabled
        // as soon as they are shown.
        CheckPremium();

        string cohort = DalmevanSauce.GetPlayerCohort();
        if(cohort == "CHANGE_ROAD_SKIN(FIX_ORDER)")
        {
            MonoSingleton<UI>.Instance.skin = MonoSingleton<UI>.Instance.skinTest;
        }
        if(GameInfo.bUseCoin)
        {
            // In coin mode the shared shop popup reference is swapped here, and OnShop later
            // relies on this by calling ShowNewShop on it.
            MonoSingleton<UI>.Instance.shopPopup = MonoSingleton<UI>.Instance.newShopPopup;
        }
		InitSetting();

		if( DalmevanSauce.GetPlayerCohort() == "CHANGE_UI_SKIN" )
        {
            if(textNewBestScore != null)
            {
                textNewBestScore.text = string.Format("{0}",MonoSingleton<GameInfo>.Instance.BestScore);
            }
            
			bestIcon.SetActive( false );
		}
        else
        {
            textScore.text = string.Format("{0}",MonoSingleton<GameInfo>.Instance.BestScore);
            textTrack.text = string.Format("{0}",MonoSingleton<GameInfo>.Instance.BestTrack);   
        }

        // The toggles store the inverse of the setting: a toggle that is on means vibration or
        // sound is off. OnVibrate and OnSound write back with the same inversion.
        vibrate.isOn = !MonoSingleton<GameInfo>.Instance.UseVibrate;
		sound.isOn = !MonoSingleton<GameInfo>.Instance.UseSound;

		textBest.gameObject.SetActive( false );
		btnNoAds.gameObject.SetActive( false );

		btnBuyHeart.SetActive( false );
				
		UpdateGem();

		if( GameInfo.bUseCoin ) {
			panelCoin.SetActive( true );
			panelGem.SetActive( false );
			
			UpdateCoin();
		}

        if(DalmevanSauce.GetPlayerCohort() == "ADD_RACE_IN_CHALLENGE")
        {
            btnRace.SetActive(false);
        }

		UpdateChallengeButton();

        // Returning here skips everything below: notices, skin and race counters, button layout,
        // the A/B badge, the challenge or new-skin check, tap-to-start and the wheel of fortune.
        if( MonoSingleton<GameInfo>.Instance.dontLoadMap == true ) {
            return;
        }

       // The three HasNewUnlockSkin results are summed as integers. Any positive total sets the
       // skin notice flag, and this method never clears that flag.
       if( MonoSingleton<SkinManager>.Instance.HasNewUnlockSkin() + MonoSingleton<RoadManager>.Instance.HasNewUnlockSkin() 
            + MonoSingleton<TailManager>.Instance.HasNewUnlockSkin() > 0 ) {
            PlayerPrefs.SetInt( "SKIN_NOTICE", 1 );
        }

		if(DalmevanSauce.GetPlayerCohort() == "CHANGE_UI_SKIN"){
			skinNotice.gameObject.SetActive( false );
		}
        else{
            if( PlayerPrefs.GetInt( "SKIN_NOTICE", 0) == 1 ) {
                skinNotice.gameObject.SetActive( true );
            } else {
                skinNotice.gameObject.SetActive( false );
            }
        }

        // Skin info.
        int skinUnlockCount = MonoSingleton<SkinManager>.Instance.GetUnlockedCount() + MonoSingleton<RoadManager>.Instance.GetUnlockedCount() + MonoSingleton<TailManager>.Instance.GetUnlockedCount();
        // The unlocked and maximum counts each add up balls, roads and tails. For example, 3+2+1
        // unlocked out of 20+10+5 displays as 6 and 35.
        int skinMaxCount = MonoSingleton<SkinManager>.Instance.GetMaxCount() + MonoSingleton<RoadManager>.Instance.GetMaxCount() + MonoSingleton<TailManager>.Instance.GetMaxCount();

        textSkinUnlockCount.text = string.Format("{0}", skinUnlockCount);
        textSkinMaxCount.text = string.Format("{0}",skinMaxCount);

        // Race info.
        if( MonoSingleton<RaceManager>.Instance.IsLastStageCleared() ) {
            // Once the last race stage is cleared, the label shows a fixed text instead of the
            // current stage id.
            textRaceLevel.text = "最大";
        } else {
            textRaceLevel.text = string.Format("轨道 {0}",MonoSingleton<RaceManager>.Instance.curStageId);
        }

		if(DalmevanSauce.GetPlayerCohort() == "CHANGE_UI_SKIN")
        {
            raceNotice.SetActive(false);
        } else if( MonoSingleton<GameInfo>.Instance.RacePlayCount > 0 ) {
            raceNotice.SetActive(false);
        } else {
            raceNotice.SetActive(true);
        }

        // The race button is hidden here unconditionally, whatever the cohort check above did.
        btnRace.SetActive(false);

        // UI setting.
        Vector3 pos = btnSkin.transform.localPosition;
        // The skin and challenge buttons are placed at fixed local y values each time Show runs.
        // This overrides any earlier position.
        pos.y = -135.9f;
        btnSkin.transform.localPosition = pos;

        pos = btnChallenge.transform.localPosition;
        pos.y = 13f;
        btnChallenge.transform.localPosition = pos;

        if(DalmevanSauce.GetPlayerCohort() == "BTNS_APPEAR_ONE_BY_ONE")
        {
            AppearButtonsOneByOne();
        }


		// A/B 테스트.
		if( MonoSingleton<StageManager>.Instance.devMode == DEVMODE.ABTEST ) {
			if( btnAbTest != null ) {
				btnAbTest.SetActive( true );
			}
		} else {
			if( btnAbTest != null ) {
				btnAbTest.SetActive( false );
			}
		}

		// The flag is consumed once, so the challenge screen opens only on the first Show after it
		// was set. Otherwise the new-skin and daily-skin checks run instead.
		if( GameController.bShowChallenge )
        {
            dcUtil.Log("GameController.bShowChallenge");

            GameController.bShowChallenge = false;
            OnChallenges();
        }
		else
        {
            CheckNewItem();
        }

		// Tap-to-start appears half a second later, through the ready instance held by the UI
		// singleton.
		StartCoroutine( RoutineShowTapToStart() );        

		// The wheel flag is also cleared before showing, so the wheel opens once per request.
		if(GameInfo.IsShowWheelOfFortune){
			GameInfo.IsShowWheelOfFortune = false;
			MonoSingleton<UI>.Instance.wheelOfFortune.Show();
		}
    }

    public void UpdateGem()
    {
        textStar.text = string.Format("{0}", MonoSingleton<GameInfo>.Instance.Star);
    }

    public void UpdateCoin()
    {        
        textCoin.text = string.Format("{0}", MonoSingleton<GameInfo>.Instance.Coin);
    }

	public	void	UpdateChallengeButton() {
		textChallengeClearCount.text = string.Format("{0}", MonoSingleton<GameLogic>.Instance.GetChallengeClearCount());
		textChallengeMaxCount.text = string.Format( "{0}", MonoSingleton<GameLogic>.Instance.GetChallengeTableCount());
		
		// The UI-skin cohort check comes after the normal branch so that it always wins and hides
		// the notice.
		if( MonoSingleton<GameLogic>.Instance.HasNewChallenge() ) {
			challengeNotice.gameObject.SetActive( true );		
		} else {
			challengeNotice.gameObject.SetActive( false );		
		}
		if( DalmevanSauce.GetPlayerCohort() == "CHANGE_UI_SKIN" ) {
			challengeNotice.gameObject.SetActive( false );
		}
	}

    /// <summary>
    /// Waits 0.5 seconds, then turns on the ready panel of whatever object UI.ready refers to.
    /// </summary>
    IEnumerator RoutineShowTapToStart() {
        yield return new WaitForSeconds( 0.5f );

        MonoSingleton<UI>.Instance.ready.ShowTapToStart();
    }

    public void ShowTapToStart() {
        panel.SetActive(true);
    }

    /// <summary>
    /// A non-null sequence means the loop is already running, so repeated calls never stack tweens.
    /// Each cycle moves the hand right by the guide line width minus half the hand width over 1.5
    /// seconds, then back. With a 400 wide line and a 100 wide hand, that is +350 and back, and it
    /// loops forever.
    /// </summary>
    public void StartHandMove() {
        if( seqHandMove != null ) {
            return;
        }

        Vector3 pos = guideHand.rectTransform.localPosition;
        seqHandMove = DOTween.Sequence()
        .Append( guideHand.rectTransform.DOLocalMoveX( pos.x + guideLine.rectTransform.rect.width - guideHand.rectTransform.rect.width * 0.5f , 1.5f ) )
        .Append( guideHand.rectTransform.DOLocalMoveX( pos.x, 1.5f ) )
        .SetLoops( -1 ); // unlimited loop.
    }

	public	void	CheckPremium() {
		// For premium players, every purchase button is made non-interactable. Each direct child
		// of the in-shop no-ads button is faded to half alpha at once (zero duration). An Image is
		// faded if present; otherwise a Text is.
		if( DalmevanSauce.IsPremium() ) {
			btnNoAds.interactable = false;
			btnRestore.interactable = false;
			btnNoAds_Android.interactable = false;
			btnNoAdsInShop.interactable = false;
			for( int	i = 0; i < btnNoAdsInShop.transform.childCount; i++ ) {
				Transform	child = btnNoAdsInShop.transform.GetChild( i );
				Image		img = child.GetComponent<Image>();
				if( img != null ) {
					img.DOFade( 0.5f, 0.0f );
				} else {
					Text	text = child.GetComponent<Text>();
					if( text != null ) {
						text.DOFade( 0.5f, 0.0f );
					}
				}
			}
		}
	}

	public	void	OnVibrate( bool isOn ) {
		MonoSingleton<SoundFx>.Instance.PlayClick();
		
		// The inverted write matches the inversion in Show, so a toggle that is on stores
		// vibration as disabled.
		MonoSingleton<GameInfo>.Instance.UseVibrate = !isOn;
	}

	public	void	OnSound( bool isOn ) {

		MonoSingleton<SoundFx>.Instance.PlayClick();
		
		MonoSingleton<GameInfo>.Instance.UseSound = !isOn;
	}

	public	void	OnRestore() {
		MonoSingleton<SoundFx>.Instance.PlayClick();
		
		DalmevanSauce.RestorePurchases();
	}

	public	void	OnNoAds() {

		MonoSingleton<SoundFx>.Instance.PlayClick();
		
		DalmevanSauce.Purchase( "com.evtator.colorroad.remove_ads" );
	}

	public	void	OnRanking() {
		MonoSingleton<SoundFx>.Instance.PlayClick();

		 GameCenter.ShowLeaderboard();
	}

	public	void	OnBalls() {
		MonoSingleton<SoundFx>.Instance.PlayClick();
		// This cohort gets the new skin screen, and the early return keeps the regular skin screen
		// from opening as well.
		if( DalmevanSauce.GetPlayerCohort() == "NEW_SHOP" ) {
			MonoSingleton<UI>.Instance.skinNew.Show();
			return;
		}
		MonoSingleton<UI>.Instance.skin.Show();
	}

	public	void	OnRoads() {
		MonoSingleton<SoundFx>.Instance.PlayClick();

		MonoSingleton<UI>.Instance.road.Show();
	}

	public	void	OnChallenges() {
		MonoSingleton<SoundFx>.Instance.PlayClick();

        // With the map enabled, the race cohort gets its own map variant and everyone else gets
        // the shared map. Without it, the plain challenge list opens.
        if(MonoSingleton<GameInfo>.Instance.UseChallengeMap)
        {
            if(DalmevanSauce.GetPlayerCohort() == "ADD_RACE_IN_CHALLENGE")
            {
                MonoSingleton<UI>.Instance.challengeMap_Race.Show(true);
            }
            else
            {
                MonoSingleton<UI>.Instance.challengeMap.Show(true);
            }
        }
        else
        {
            MonoSingleton<UI>.Instance.challenge.Show();
        }
	}

	public	void	OnShop() {
		MonoSingleton<SoundFx>.Instance.PlayClick();
		if( GameInfo.bUseCoin ) {
			MonoSingleton<UI>.Instance.shopPopup.ShowNewShop();
			return;
		}
		MonoSingleton<UI>.Instance.shopPopup.ShowShop();
	}
	
	/// <summary>
	/// Only the list stored in settingAndroid is used. Every entry except index 0, the parent icon,
	/// is hidden, and the menu is marked closed.
	/// </summary>
	private void InitSetting()
	{
		isSettingOn = false;
        GameObject[] listSetting = settingAndroid;

		for (int i = 1; i < listSetting.Length; i++) 
        {
			listSetting[i].SetActive (false);
		}

	}
	
	/// <summary>
	/// Toggles a fan-out menu. Opening snaps each child i to the parent icon and slides it down by
	/// 80*i over i*0.1 seconds, so child 3 travels 240 units in 0.3 seconds. Closing slides each
	/// child back and deactivates it when its tween completes. DOKill first stops any tween still
	/// running from the opposite action.
	/// </summary>
	public	void	OnSetting() {
		MonoSingleton<SoundFx>.Instance.PlayClick();
        bool showSettingIcon = true;
        GameObject[] listSetting = settingAndroid;
		if(DalmevanSauce.GetPlayerCohort() == "CHANGE_UI_SKIN"){
            showSettingIcon = false;
		}

		if (isSettingOn == false) {
			isSettingOn = true;

			for (int i = 1; i < listSetting.Length; i++) { // 0 index is mother icon
				GameObject o = listSetting [i];
				o.SetActive (true);
				o.transform.position = listSetting [0].transform.position;
				ShortcutExtensions.DOKill (o.transform);
				ShortcutExtensions.DOBlendableLocalMoveBy (o.transform, Vector3.up * -80 * i, i * 0.1f);

			}

            // When GDPR applies, the privacy image starts at the parent icon's height with zero Y
            // scale. It then grows to full scale while dropping 200 units over 0.1 seconds.
            // Otherwise it stays hidden.
            if (MonoSingleton<GameInfo>.Instance.IsGdprApplicable == true)
            {
                this.imgPrivacyPolicy.gameObject.SetActive(true);
                this.imgPrivacyPolicy.transform.localScale = new Vector3(1, 0, 1);
                this.imgPrivacyPolicy.transform.localPosition = new Vector3(this.imgPrivacyPolicy.transform.localPosition.x, listSetting[0].transform.localPosition.y, 1);

                ShortcutExtensions.DOScaleY(this.imgPrivacyPolicy.transform, 1, 0.1f);
                ShortcutExtensions.DOBlendableLocalMoveBy(this.imgPrivacyPolicy.transform, Vector3.up * -200, 0.1f);
            }
            else
            {
                this.imgPrivacyPolicy.gameObject.SetActive(false);
            }
			// The settings button turns -90 degrees on open and +90 on close, returning to its
			// start angle. The UI-skin cohort skips both rotations.
			if(showSettingIcon)
				ShortcutExtensions.DOBlendableLocalRotateBy (btnSetting.transform, new Vector3 (0, 0, -90), 0.3f, RotateMode.Fast);
            
		} else 
        {
			isSettingOn = false;
			for (int i = 1; i < listSetting.Length; i++) 
            {
				GameObject go = listSetting [i];
				ShortcutExtensions.DOKill (go.transform);
				go.transform.DOMove (listSetting [0].transform.position, i * 0.1f)
                    .onComplete = () => { go.SetActive (false); };
			}
            // The close path reverses the privacy animation only when GDPR applies. In the other
            // case the image was already hidden on open.
            if (MonoSingleton<GameInfo>.Instance.IsGdprApplicable == true)
            {
                ShortcutExtensions.DOScaleY(this.imgPrivacyPolicy.transform, 0, 0.1f)
                .onComplete = () => { this.imgPrivacyPolicy.gameObject.SetActive(false); };
                ShortcutExtensions.DOBlendableLocalMoveBy(this.imgPrivacyPolicy.transform, Vector3.up * 200, 0.1f);
            }
			if(showSettingIcon)
				ShortcutExtensions.DOBlendableLocalRotateBy (btnSetting.transform, new Vector3 (0, 0, 90), 0.3f, RotateMode.Fast);


		}

	}

	public	void	OnBuyHeart() {
		MonoSingleton<SoundFx>.Instance.PlayClick();
		
		MonoSingleton<UI>.Instance.buyHeartPopup.Show(
			()=>{
				DalmevanSauce.Purchase( "com.evtator.colorroad.buy_revive_life" );
            }
		);
	}

	/// <summary>
	/// Each coin button shows the amount in a popup and only starts the purchase from the popup's
	/// confirm callback. OnSuccessBuyCoin later credits the matching amount.
	/// </summary>
	public	void	OnBuyCoin1() {
		MonoSingleton<SoundFx>.Instance.PlayClick();

		MonoSingleton<UI>.Instance.buyCoinPopup.Show( 100, ()=>{
			DalmevanSauce.Purchase( "com.evtator.colorroad.coin1" );
		} );
	}

	public	void	OnBuyCoin2() {
		MonoSingleton<SoundFx>.Instance.PlayClick();

		MonoSingleton<UI>.Instance.buyCoinPopup.Show( 300, ()=>{
			DalmevanSauce.Purchase( "com.evtator.colorroad.coin2" );
		} );
	}

	public	void	OnBuyCoin3() {
		MonoSingleton<SoundFx>.Instance.PlayClick();

		MonoSingleton<UI>.Instance.buyCoinPopup.Show( 500, ()=>{
			DalmevanSauce.Purchase( "com.evtator.colorroad.coin3" );
		} );
	}

	/// <summary>
	/// Maps the purchased product name to 100, 300 or 500 coins. An unmatched name adds nothing,
	/// but the label refresh and success notice still run.
	/// </summary>
	public	void	OnSuccessBuyCoin( string name ) {
		if( name == "com.evtator.colorroad.coin1" ) {
			MonoSingleton<GameInfo>.Instance.Coin += 100;
		} else if( name == "com.evtator.colorroad.coin2" ) {
			MonoSingleton<GameInfo>.Instance.Coin += 300;
		} else if( name == "com.evtator.colorroad.coin3" ) {
			MonoSingleton<GameInfo>.Instance.Coin += 500;
		}

		UpdateCoin();

		MonoSingleton<UI>.Instance.noticePopup.Show( "成功购买!", null, null );
	}

	/// <summary>
	/// The UI-skin cohort marks the race map as loaded first. The challenge ready view is then
	/// hidden, and PerformOnRace runs either in the middle of a 0.1 second out and 0.1 second in
	/// fade, or at once.
	/// </summary>
	public	void	OnRace( bool useFadeOut = true ) {
        dcUtil.Log(string.Format("OnRace - {0}", useFadeOut));

		MonoSingleton<SoundFx>.Instance.PlayClick();
		
		if(DalmevanSauce.GetPlayerCohort() == "CHANGE_UI_SKIN")
        {
             MonoSingleton<UI>.Instance.challengeMap.bLoadedRaceMap = true;
        }

        MonoSingleton<UI>.Instance.challengeReady.gameObject.SetActive( false );

        if( useFadeOut ) {
            MonoSingleton<UI>.Instance.fade.OutIn( 0.1f, 0.1f, PerformOnRace );
        }
        else {
            PerformOnRace();
        }

    }

    public	void	OnPrivacyPolicy() {
		MonoSingleton<SoundFx>.Instance.PlayClick();

		dcUtil.Log( "OnPrivacyPolicy" );
        DalmevanSauce.ShowGDPRSettings( ()=>
        {
            dcUtil.Log( "OnPrivacyPolicy - Show" );
        });
    }

    /// <summary>
    /// Starts the race mission for the current stage id, hides the ready screen, and shows the race
    /// info using that stage's description.
    /// </summary>
    void PerformOnRace()
    {
        GameMode mode = GameMode.RACE;
        int stageId = MonoSingleton<RaceManager>.Instance.curStageId;
        ChallengeInfo info = MonoSingleton<GameLogic>.Instance.GetInfo(mode, stageId);

        MonoSingleton<GameLogic>.Instance.StartMission(mode, stageId);
        MonoSingleton<UI>.Instance.ready.gameObject.SetActive( false );
        MonoSingleton<UI>.Instance.challengeReady.ShowRaceInfo( stageId, info.GetDesc() );  
    }

	
	public	void	ShowRatePopup() {
        MyDebug.Log("kiro--UIReady--ShowRatePopup显示联系我们");

		// Every early return here leaves the rate flag unset. The flag is stored as 1 only after
		// all three checks pass.
		if( GameInfo.PlayCount >= 0 ) {
			return;
		}
		
		if( MonoSingleton<GameInfo>.Instance.GetAchieveGameStat( GameInfo.STAT_PLAYGAMES ) <= 15 ) {
			return;
		}
		
		if( PlayerPrefs.GetInt( "Rate", 0 ) == 1 ) {
			return;
		}		
        
		PlayerPrefs.SetInt("Rate", 1);
	}
	
	public void CheckNewItem()
    {
        CheckNewSkin();
            
        CheckDailySkin();
    }

    /// <summary>
    /// Checks ball skins before road skins and returns true on the first hit, so at most one notice
    /// is shown per call. Both managers' new-unlock states are confirmed together. A player who has
    /// never visited the skin screen gets the alarm popup; others get a banner that opens the
    /// matching screen.
    /// </summary>
    bool CheckNewSkin()
    {
        int skinId = 0;
        
        skinId = MonoSingleton<SkinManager>.Instance.GetNewUnlockSkinId();        
        if( skinId > 0 )
        {
            // 새로 해금 한 공 - 레드볼 불린 상태 해제.
            MonoSingleton<SkinManager>.Instance.ConfirmNewUnlockSkin();
            MonoSingleton<RoadManager>.Instance.ConfirmNewUnlockSkin();

            if( PlayerPrefs.GetInt( "VISIT_SKIN", 0 ) == 0 )
            {
                // 공을 획득 한 적 없다. 일단 강조해 주기.
                SkinInfo info = MonoSingleton<SkinManager>.Instance.GetSkinInfo(skinId);
                MonoSingleton<UI>.Instance.skinAlarmPopupTest.ShowNewSkin( info.icon, ()=>{
                    OnBalls();
                });
            }
            else
            {
                SkinInfo info = MonoSingleton<SkinManager>.Instance.GetSkinInfo( skinId );
                MonoSingleton<UI>.Instance.noticeBanner.Show( info.icon, "解锁新的皮肤!",
                    0.5f, ()=>{
                        OnBalls();
                    }
                );
            }

            return true;
        }

        // For this cohort only ball unlocks are announced, and road unlocks are never checked
        // here.
        if(DalmevanSauce.GetPlayerCohort() == "CHANGE_ROAD_SKIN(FIX_ORDER)")
        {
            return false;
        }

        skinId = MonoSingleton<RoadManager>.Instance.GetNewUnlockSkinId();
        if( skinId > 0 )
        {
            // 새로 해금 한 공 - 레드볼 불린 상태 해제.
            MonoSingleton<SkinManager>.Instance.ConfirmNewUnlockSkin();
            MonoSingleton<RoadManager>.Instance.ConfirmNewUnlockSkin();

            if( PlayerPrefs.GetInt( "VISIT_SKIN", 0 ) == 0 )
            {
                // 공을 획득 한 적 없다. 일단 강조해 주기.
                RoadInfo info = MonoSingleton<RoadManager>.Instance.GetInfo(skinId);
                // Unlike the ball case, confirming this popup applies the road skin directly
                // instead of opening the roads screen.
                MonoSingleton<UI>.Instance.skinAlarmPopup.ShowNewSkin(info.icon, ()=>{
                    MonoSingleton<RoadManager>.Instance.SetSkin( skinId );
                });
            }
            else
            {
                RoadInfo info = MonoSingleton<RoadManager>.Instance.GetInfo(skinId);
                MonoSingleton<UI>.Instance.noticeBanner.Show( info.icon, "解锁新的皮肤!",
                    0.5f, ()=>{
                        OnRoads();
                    }
                );
            }

            return true;
        }          

        return false;
    }

    /// <summary>
    /// Unlocks one hidden skin per new play-day high, stored as the highest day already granted.
    /// For example, stored 2 and play days 4 stores 4 and unlocks hidden skin 4 only. Once the
    /// stored value reaches 6, no more are granted.
    /// </summary>
    bool CheckDailySkin()
    {               
        if( GameInfo.PlayCount == 0 ) {
            return false;
        }
        
        int playdays = MonoSingleton<GameInfo>.Instance.GetAchieveGameStat(GameInfo.STAT_PLAYDAYS);

        // Daily.
        int maxGained = PlayerPrefs.GetInt("GAINED_DAILYSKIN", 0);
        
        if(maxGained >= 6)
        {
            return false;
        }

        if(playdays <= maxGained)
        {
            return false;
        }

        PlayerPrefs.SetInt("GAINED_DAILYSKIN", playdays);
        MonoSingleton<SkinManager>.Instance.UnlockHiddenSkin(playdays);
        return true;
    }

	/// <summary>
	/// Toggles between the green-background dev mode and release, then returns to the main screen
	/// through the end state.
	/// </summary>
	public	void	OnGreenBg() {
		if( MonoSingleton<StageManager>.Instance.devMode != DEVMODE.GREENBG ) {
			MonoSingleton<StageManager>.Instance.devMode = DEVMODE.GREENBG;
		} else {
			MonoSingleton<StageManager>.Instance.devMode = DEVMODE.RELEASE;
		}
		MonoSingleton<GameController>.Instance.gamestateEnd.OnGoMain();
	}

	/// <summary>
	/// An in-game variant that looks only at ball skins. It confirms only the ball manager and
	/// shows a banner with no delay and no tap action.
	/// </summary>
	public	void	CheckNewSkinIngame() {
		int skinId = 0;
		skinId = MonoSingleton<SkinManager>.Instance.GetNewUnlockSkinId();
		if( skinId > 0 ) {
			MonoSingleton<SkinManager>.Instance.ConfirmNewUnlockSkin();
			SkinInfo info = MonoSingleton<SkinManager>.Instance.GetSkinInfo(skinId);
			MonoSingleton<UI>.Instance.noticeBanner.Show( info.icon, "解锁新的皮肤!", 0.0f, null);
		}
	}

    public void AppearButtonsOneByOne()
    {
        // Each button stays hidden until a play-games threshold is reached: skin at 1, shop at 2,
        // challenge at 3. Null buttons are skipped.
        if(MonoSingleton<GameInfo>.Instance.IsAchievedGameStat(GameInfo.STAT_PLAYGAMES, 1) == false && btnSkin != null)
        {
            btnSkin.gameObject.SetActive(false);
        }

        if(MonoSingleton<GameInfo>.Instance.IsAchievedGameStat(GameInfo.STAT_PLAYGAMES, 2) == false && btnShop != null)
        {
            btnShop.SetActive(false);
        }

        if(MonoSingleton<GameInfo>.Instance.IsAchievedGameStat(GameInfo.STAT_PLAYGAMES, 3) == false && btnChallenge != null)
        {
            btnChallenge.SetActive(false);
        }
    }


	void Update() {
		// On the Escape key, this calls a static exit method on an Android Java bridge class and
		// passes the current Unity activity.
		if (Input.GetKeyDown(KeyCode.Escape) ) 
		{
			AndroidJavaClass jc1 = new AndroidJavaClass("org.roid.sharp.ILBridge");
			jc1.CallStatic("exit",new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity"));
		}
	}
}
