/*
 * Runs the in-game HUD. Awake swaps minimap for minimap_test and takes that map's label as
 * textPoint. Show then activates the panel for GameLogic.gameMode, and in several modes points
 * textPoint at that mode's own score label. Show must therefore run before UpdatePoint and
 * ShowPointAnimation for those calls to reach the right label. The other methods spawn short-lived
 * effect prefabs (some only once per instance), drive the revive timer and coin label, and place
 * race markers between a from and a to anchor.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UIInGame : MonoBehaviour
{


	public Canvas canvas;

	public Text textPoint;
	public Image imageRing;

	public GameObject fxGreat;
    public GameObject fxAwesome;
	public GameObject fxNewBest;
    public GameObject fxNewBestRainbow;
    public GameObject fxNewBestRainbowText;
    /// <summary>
    /// Rainbow effect created by ShowNewBestRainbow. While it is set, no second one is made.
    /// ShowNewBest in the HIGH_SCORE cohort schedules its destruction.
    /// </summary>
    private GameObject objRainbow;
    public GameObject fxMiss;
	public FxGainStar fxPerfect;
	public AniDownToUp fxGood;
	public GameObject fxLap;
	/// <summary>
	/// Set on the first ShowNewBest and never cleared by any method here, so the new-best effect
	/// appears at most once for this component. It also stops ShowNewBestRainbow from starting
	/// afterwards.
	/// </summary>
	bool bShowNewBest;

	public GameObject fxAboveAverage;
	public GameObject fxAbovePrevious;
	/// <summary>
	/// Same once-only guards as bShowNewBest, one for each of the two comparison effects.
	/// </summary>
	bool bShowAboveAverage;
	bool bShowAbovePrevious;

	public Text textReviveTimer;


	public Text challengePoint;
	public Text challengeTargetPoint;
	public Text challengeSec;
	public Image challengeTimer;


	public GameObject panelSpeedMode;
	public Text speedPoint;
	public Text speedTargetPoint;
	public Text speedSec;
	public Image speedTimer;
	
	public GameObject panelRaceMode;
	public Text     racePoint;
	public Text     raceTh;
	public Text     raceTargetRank;
	public Image    raceCurrentPos;
	public Image    raceCurrentPosFrom;
	public Image    raceCurrentPosTo;

    public GameObject panelRaceModeNew;
    public Image[] raceNumbers;
    public Image raceCurrentPosNew;
    public Image raceCurrentPosFromNew;
    public Image raceCurrentPosToNew;
    public Image[] raceNewAIProgress;

    public GameObject panelWordMode;
    public Text wordText;

    public GameObject panelStageMode;
	public Text textStageModePoint;
	public Text textStageModeBest;
	public Image stageModeProgress;
	public Text textStageModeFrom;
	public Text textStageModeTo;

	public GameObject panelTapToStart;

	public MiniMap minimap;
	public MiniMap minimap_test;

	public GameObject panelCoin;
	public Text textCoin;
	

	void Awake()
	{
		// The assignment must come before the next line, so the endless-mode score label is always
		// minimap_test's, whatever the inspector holds in minimap or textPoint.
		minimap = minimap_test;
		textPoint = minimap.textPoint;
	}

	public void Show()
	{
		MyDebug.Log("devlog--Show--Show--游戏模式=="+GameLogic.gameMode);
		gameObject.SetActive(true);

		// ENDLESS, TWOTRACK, WORD and the new race skin keep the minimap label as textPoint.
		// CLASSIC, SPEED, the old race skin and STAGEMODE redirect it to a mode label.
		switch(GameLogic.gameMode)
		{
		case GameMode.ENDLESS:
			textPoint.gameObject.SetActive(true);
			if( GameInfo.bUseCoin)
			{
				panelCoin.SetActive(true);
				UpdateCoin();
			}
			break;

		case GameMode.TWOTRACK:
			break;

		case GameMode.CLASSIC:
			challengePoint.gameObject.SetActive(true);
			challengeTargetPoint.gameObject.SetActive(true);
			// Target is shown as a suffix after the current score, e.g. value 30 gives "/30".
			challengeTargetPoint.text = string.Format("/{0}", MonoSingleton<ClassicManager>.Instance.curInfo.value);
			{
				// A time of 0 or less counts as untimed. The seconds label and timer image are
				// then not activated here.
				if( MonoSingleton<ClassicManager>.Instance.curInfo.time > 0)
				{
					challengeSec.gameObject.SetActive(true);
					challengeSec.text = string.Format("{0}", MonoSingleton<ClassicManager>.Instance.curInfo.time);
					challengeTimer.gameObject.SetActive(true);
				}
			}

			textPoint = challengePoint;
			break;

		case GameMode.SPEED:
			panelSpeedMode.SetActive(true);

			speedTargetPoint.text = string.Format("/{0}", MonoSingleton<SpeedManager>.Instance.curInfo.value);
			// In untimed speed runs speedSec keeps whatever text it already had.
			if( MonoSingleton<SpeedManager>.Instance.curInfo.time > 0)
			{
				speedSec.text = string.Format("{0}", MonoSingleton<SpeedManager>.Instance.curInfo.time);
			}
			
			textPoint = speedPoint;
			break;

			case GameMode.RACE:
            // Players in the CHANGE_UI_SKIN cohort get the new race panel. It sets no target rank
            // and does not redirect textPoint.
            if (DalmevanSauce.GetPlayerCohort() == "CHANGE_UI_SKIN")
            {
                panelRaceModeNew.SetActive(true);
            }
            else
            {
                panelRaceMode.SetActive(true);
                raceTargetRank.text = MonoSingleton<RaceManager>.Instance.curInfo.GetTargetRankString();

                textPoint = racePoint;
            }
			break;

            case GameMode.WORD:
			panelWordMode.SetActive(true);
			wordText.text = MonoSingleton<WordManager>.Instance.curInfo.GetSubTitle();

			break;

			case GameMode.STAGEMODE:
			panelStageMode.SetActive(true);

			textPoint = textStageModePoint;
			// Stage mode writes the current score at once rather than waiting for the first
			// UpdatePoint.
			textPoint.text = (MonoSingleton<GameInfo>.Instance.Score).ToString();
			textStageModeBest.text = string.Format("最高分 : {0}", MonoSingleton<GameInfo>.Instance.BestScore);

			stageModeProgress.fillAmount = 0;
			textStageModeFrom.text = MonoSingleton<StageModeManager>.Instance.curStageId.ToString();
			// The bar runs from the current stage to the next, e.g. stage 4 shows "4" and "5" with
			// the fill reset to 0.
			textStageModeTo.text = (MonoSingleton<StageModeManager>.Instance.curStageId + 1).ToString();
			
			// After a cleared game the player must tap to start, and the player's tail is hidden
			// until then.
			if( StageModeManager.bClearLastGame )
			{
				panelTapToStart.SetActive(true);
				Player.Instance.tail.SetActive(false);
			}
			break;
		}
	}


	public void UpdatePoint(int point)
	{
		if( GameLogic.gameMode == GameMode.SPEED )
		{
			// Speed mode shows the value offset by one, e.g. point 0 displays "1".
			textPoint.text = string.Format("{0}", point + 1);
		}
		else
		{
			textPoint.text = string.Format("{0}", point);
		}
		
	}


	public void ShowPointAnimation()
	{
		// Pulse: scale to 1.5 over 0.1 s, then back to 1 over 0.1 s, 0.2 s in all.
		Sequence pointSequence = DOTween.Sequence();
		pointSequence.Append(textPoint.rectTransform.DOScale(1.5f, 0.1f));
		pointSequence.Append(textPoint.rectTransform.DOScale(1f, 0.1f));
	}


	public void UpdateCoin()
	{
		// Same condition under which Show activates the coin panel, so the label is only written
		// while visible.
		if( !GameInfo.bUseCoin || GameLogic.gameMode != GameMode.ENDLESS)
		{
			return;
		}

		textCoin.text = string.Format("{0}", MonoSingleton<GameInfo>.Instance.Coin);
	}


	public void ShowCoinAnimation()
	{
		Sequence sequence = DOTween.Sequence();
		sequence.Append(textCoin.rectTransform.DOScale(1.5f, 0.1f));
		sequence.Append(textCoin.rectTransform.DOScale(1f, 0.1f));
	}


	public void ShowGreat()
	{
		// Spawned without a parent and removed after 2 seconds, like most effects below.
		var obj =  GameObject.Instantiate(fxGreat);
		Destroy(obj, 2);
	}

    public void ShowAwesome()
    {
        var obj = GameObject.Instantiate(fxAwesome);
        Destroy(obj, 2);
    }


	public void ShowNewBest()
	{
		if( bShowNewBest )
		{
			return;
		}
		bShowNewBest = true;

        // The HIGH_SCORE cohort gets the rainbow text variant and has any rainbow from
        // ShowNewBestRainbow removed 0.8 s later. Other players get the plain new-best effect.
        if (DalmevanSauce.GetPlayerCohort() == "HIGH_SCORE")
        {
            var obj = GameObject.Instantiate(fxNewBestRainbowText);

            // The first child of the spawned effect is moved 100 local units down.
            Transform sp = obj.transform.GetChild(0);
            if (sp != null)
            {
                sp.transform.localPosition += new Vector3(0, -100, 0);
            }

            Destroy(obj, 2);

            if(objRainbow != null )
            {
                Destroy(objRainbow, 0.8f);
            }
        }
        else
        {
            var obj = GameObject.Instantiate(fxNewBest);

            Transform sp = obj.transform.GetChild(0);
            if (sp != null)
            {
                sp.transform.localPosition += new Vector3(0, -100, 0);
            }

            Destroy(obj, 2);
        }
	}


    public void ShowNewBestRainbow()
    {
        // The rainbow is created only before new best has fired, only while no rainbow exists, and
        // only in the HIGH_SCORE cohort. It has no timed destruction of its own.
        if (bShowNewBest)
        {
            return;
        }

        if (objRainbow != null)
        {
            return;
        }

        if (DalmevanSauce.GetPlayerCohort() == "HIGH_SCORE")
        {
            objRainbow = GameObject.Instantiate(fxNewBestRainbow);

            Transform sp = objRainbow.transform.GetChild(0);
            if (sp != null)
            {
                sp.transform.localPosition += new Vector3(0, -100, 0);
            }
        }
    }


	public void ShowAboveAverage()
	{
		if( bShowAboveAverage )
		{
			return;
		}
		bShowAboveAverage = true;

		var obj = GameObject.Instantiate(fxAboveAverage);

		Transform sp = obj.transform.GetChild(0);
		if( sp != null )
		{
			sp.transform.localPosition += new Vector3(0, -100, 0);
		}
		
		Destroy(obj, 2);
	}


	public void ShowAbovePrevious()
	{
		if( bShowAbovePrevious )
		{
			return;
		}
		bShowAbovePrevious = true;

		var obj = GameObject.Instantiate(fxAbovePrevious);

		Transform sp = obj.transform.GetChild(0);
		if( sp != null )
		{
			sp.transform.localPosition += new Vector3(0, -100, 0);
		}
		
		Destroy(obj, 2);
	}


	public void ShowMiss()
	{
		// Unlike the other effects, the miss effect is not scheduled for destruction here.
		GameObject.Instantiate(fxMiss);
	}


	public void ShowTrack()
	{
		// Reuses the great effect prefab, putting the player's track number in its text, and also
		// plays the new-road sound.
		var fx = GameObject.Instantiate(fxGreat);

		Text t = fx.transform.GetChild(0).GetComponent<Text>();
		t.text = string.Format("道路 {0}", Player.Instance.Track);

		if( t != null )
		{
			t.transform.localPosition += new Vector3(0, -100, 0);
		}
		
		Destroy(fx, 2);

		dcUtil.PlaySound(MonoSingleton<SoundFx>.Instance.newRoad);
	}


	public void ShowLap(bool isFinal)
	{
		var obj = GameObject.Instantiate(fxLap);
		Text t = obj.transform.GetChild(0).GetComponent<Text>();
		// Non-final laps show Player.Instance.Track in the lap format. The final lap shows fixed
		// text.
		if( isFinal == false )
		{
			t.text = string.Format("{0} 圈", Player.Instance.Track);
		}
		else
		{
			t.text = "最后一圈";
		}
		Destroy(obj, 2);
	}


	public void ShowPerfect(int combo, Vector3 pos)
	{
		string[] strs = new string[]{"好", "很好", "极好", "了不起", "非常好", "惊人", "难以置信", "惊艳"};

		// The integer Random.Range excludes its upper bound, so index is 0–7 and each of the eight
		// captions is equally likely.
		int index = Random.Range(0, strs.Length);
		string str = strs[index];

		AniDownToUp fx = GameObject.Instantiate(fxGood);
		if( fx )
		{
			fx.transform.GetChild(0).GetComponent<Text>().text = str;
		}
	}


	public void ShowPerfectSmall(Vector3 pos)
	{
		string[] strs = new string[]{"好", "很好", "极好", "了不起", "非常好", "惊人", "难以置信", "惊艳"};

		int index = Random.Range(0, strs.Length);
		string str = strs[index];

		// Uses the player's gain-point prefab at half text scale and passes the caption and
		// position to FxGainStar.ShowPerfectSmall for display.
		FxGainStar fx = GameObject.Instantiate(Player.Instance.fxGainPoint);
		if( fx )
		{
			Text t = fx.transform.GetChild(0).GetComponent<Text>();

            t.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
            fx.ShowPerfectSmall(str, pos, null);
		}
	}


	public void ShowChallengeGreat(Vector3 worldPos)
	{
		string str = "很好";

		AniDownToUp fx = GameObject.Instantiate(fxGood);
		if( fx )
		{
			fx.transform.GetChild(0).GetComponent<Text>().text = str;

			// Converts the world position to screen pixels and places the caption 50 pixels above
			// it.
			Vector3 pos = Camera.main.WorldToScreenPoint(worldPos);

			fx.transform.position = pos + new Vector3(0, 50, 0);
		}
	}



	public void ShowReviveTimer(int time)
	{
		textReviveTimer.gameObject.SetActive(true);
		textReviveTimer.text = string.Format("{0}", time);
	}

	public void HideReviveTimer()
	{
		textReviveTimer.gameObject.SetActive(false);
	}


    public void UpdateRankNew()
    {
        if (raceNumbers.Length == 0)
        { return; }

        for (int i = 0; i < raceNumbers.Length; i++)
        {
            raceNumbers[i].gameObject.SetActive(false);
        }

        // Rank is 1-based: rank 1 shows raceNumbers[0]. All digits are hidden first, so only one
        // stays visible. Rank must be between 1 and raceNumbers.Length.
        raceNumbers[Player.Instance.Rank - 1].gameObject.SetActive(true);
    }


    public void InitRaceNewAIProgress(int count)
    {
        if (raceNewAIProgress.Length < 1)
        { return; }

        // Shows the first count markers and hides the rest, e.g. 5 markers with count 3 leaves
        // indices 0–2 visible.
        for (int i = 0; i < raceNewAIProgress.Length; i++)
        {
            if (i < count)
            {
                raceNewAIProgress[i].gameObject.SetActive(true);
            }
            else
            {
                raceNewAIProgress[i].gameObject.SetActive(false);
            }
        }
    }


    public void UpdateRaceNewAIProgress()
    {
        if (raceNewAIProgress.Length < 1)
        { return; }


        // Expects raceNewAIProgress to hold at least as many markers as aiList has AIs.
        for (int i = 0; i < MonoSingleton<RaceManager>.Instance.aiList.Count; i++)
        {
            // Progress is the AI's race progress over the stage list length, clamped to 0..1, e.g.
            // 12 of 40 gives 0.3.
            float newProgress = MonoSingleton<RaceManager>.Instance.aiList[i].GetCurrentRaceProgress() / MonoSingleton<RaceManager>.Instance.GetStageListLength();
            if (newProgress < 0)
            {
                newProgress = 0;
            }
            if (newProgress > 1)
            {
                newProgress = 1;
            }

            // Only x is scaled, so the marker takes the To anchor's y. Example: from (-200,0), to
            // (200,10), progress 0.3 gives delta (120,10) and position (-80,10).
            Vector3 deltaVec = raceCurrentPosToNew.rectTransform.localPosition - raceCurrentPosFromNew.rectTransform.localPosition;
            deltaVec.x *= newProgress;
            raceNewAIProgress[i].rectTransform.localPosition = raceCurrentPosFromNew.rectTransform.localPosition + deltaVec;
            // Better rank draws on top: with 3 AIs, rank 1 gets 103 and rank 4 gets 100. The
            // player marker's 110 stays above all of them while there are at most 9 AIs.
            raceNewAIProgress[i].GetComponent<Canvas>().sortingOrder = 100 + (MonoSingleton<RaceManager>.Instance.aiList.Count + 1) - MonoSingleton<RaceManager>.Instance.aiList[i].Rank;
        }
        raceCurrentPosNew.GetComponent<Canvas>().sortingOrder = 110;
    }

    /// <summary>
    /// Depth-first: activates the given transform and every descendant, logging each parent and
    /// child name pair.
    /// </summary>
    private void OnShowChild(Transform parent)
    {
        if (parent != null)
        {
            parent.gameObject.SetActive(true);
            for (int i = 0; i < parent.childCount; i++)
            {
                MyDebug.Log("父对象的名字是" + parent.name + "子对象的名字是" + parent.GetChild(i).name);
                OnShowChild(parent.GetChild(i));
            }
        }
    }

    private void OnShowText(Transform parent)
    {
        if (parent != null)
        {
            // Without an argument GetComponentsInChildren skips inactive objects, so only active
            // Text components, the root included, are logged with their parent name and content.
            Text[] cols = parent.transform.GetComponentsInChildren<Text>();
            for (int i = 0; i < cols.Length; i++)
            {
                MyDebug.Log("字体父对象的名字是：" + cols[i].transform.parent.name +"字体的名字是："+ cols[i].transform.name + "字体是" + cols[i].text);
            }
        }
    }


}
