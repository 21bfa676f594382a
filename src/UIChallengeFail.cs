/*
 * The failure screen for challenge runs, with entry points for the normal, race and stage-mode
 * layouts. Each entry activates the object, moves the panel 1136 up, tweens it to y -10 and then
 * to 0 for a settle, and in the final callback starts reviveTimer when isAvailableRewardAds is
 * true. Revive is offered only when the player has not used a continue and a rewarded video is
 * available. ShowReviveLife then chooses between a separate revive screen for one cohort, spending
 * a stored life, or buying one. Stage mode also flies a star into the star counter.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UIChallengeFail : MonoBehaviour
{
    public Image panel;
    public ActionRadial reviveTimer;
    public Button btnRevive;
    public Text textFail;
	public Text textPlusSec;
    public Text textRaceRank;
    public Text textRaceRankTh;
    public Text textRaceSubject;

    [Space(10)]
    public GameObject panelRevive;

    [Space(10)]
    public Text textCurrentReviveLife;
    public GameObject buyReviveLife;
    public GameObject reviveByLife;

    [Space(10)]
    public GameObject panelStageMode;
    public Text textStageModeLevel;
    public Text textStageModeScore;
    public Text textStageModeBest;
    public Text textStar;
    public Image starPrefab;
    public Image imageStar;   
    /// <summary>
    /// A local count shown in textStar. It starts from GameInfo.Star and goes up as each flying
    /// star lands, without writing back to GameInfo.
    /// </summary>
    private int star;
    private int gainedStarCount = 0;

    [Space(10)]
    public Text textCoin;
    public GameObject reviveCoin;

    /// <summary>
    /// Set by Show and ShowStageMode. ShowRace reads it without setting it, so it keeps the last
    /// value set, or true at first.
    /// </summary>
    private bool isAvailableRewardAds = true;

    public void Show()
    {
        MyDebug.Log("lordetec--UIChallengeFail--Show");
        gameObject.SetActive(true);


        // If the player has already continued or no video is available, the revive panel is hidden
        // and the timer is skipped.
        if (Player.Instance.UsedContinue || !DalmevanSauce.IsRewardedVideoAvailable())
        {
            isAvailableRewardAds = false;
            panelRevive.SetActive(false);
        }
        else
        {
            isAvailableRewardAds = true;
            btnRevive.interactable = true;
            ShowReviveLife();
        }

        // Translate is relative, so the panel starts 1136 above its current spot. The tweens then
        // set absolute local y values of -10 and then 0.
        panel.transform.Translate(0, 1136, 0, Space.Self);

        Sequence seq = DOTween.Sequence();
        seq.Append(panel.transform.DOLocalMoveY(-10, 0.5f, false));
        seq.Append(panel.transform.DOLocalMoveY(0, 0.1f, false));
        seq.AppendCallback(delegate ()
        {
            if (isAvailableRewardAds)
            {
                // When the timer finishes, the revive button is disabled rather than hidden.
                reviveTimer.Begin(() =>
                {
                    btnRevive.interactable = false;
                });
            }
        });
    }

    public void ShowRace()
    {
        gameObject.SetActive(true);
        panelRevive.gameObject.SetActive(false);

        textRaceRank.gameObject.SetActive(true);
        textRaceRankTh.gameObject.SetActive(true);
        textRaceSubject.gameObject.SetActive(true);

        textRaceRank.text = $"{Player.Instance.Rank}";
        // The rank suffix and the subject text both come from RaceManager's current info.
        textRaceRankTh.text = MonoSingleton<RaceManager>.Instance.curInfo.GetThString(Player.Instance.Rank);
        textRaceSubject.text = MonoSingleton<RaceManager>.Instance.curInfo.GetDesc() + "!";

        textFail.color = Color.black;
        
        panel.transform.Translate(0, 1136, 0, Space.Self);

        Sequence seq = DOTween.Sequence();
        seq.Append(panel.transform.DOLocalMoveY(-10, 0.5f, false));
        seq.Append(panel.transform.DOLocalMoveY(0, 0.1f, false));
        seq.AppendCallback(delegate ()
        {
            if (isAvailableRewardAds)
            {
                reviveTimer.Begin(() =>
                {
                    btnRevive.interactable = false;
                });
            }
        });
    }

    public void ShowReviveLife()
    {
        // For this cohort, revive is handed to UI.revive and this panel's revive section is
        // hidden.
        if(DalmevanSauce.GetPlayerCohort() == "NEW_LOSE_SCREEN")
        {
            UI.Instance.revive.Show();
            panelRevive.SetActive(false);
        }
        else
        {
            // With one or more lives, it shows the spend option and the count; at zero, it shows
            // the buy option.
            if (MonoSingleton<GameInfo>.Instance.ReviveLife > 0)
            {
                buyReviveLife.SetActive(false);
                reviveByLife.SetActive(true);

                textCurrentReviveLife.text = $"{MonoSingleton<GameInfo>.Instance.ReviveLife}";
            }
            else
            {
                buyReviveLife.SetActive(true);
                reviveByLife.SetActive(false);
            }
        }
    }

    public void ShowStageMode()
    {
        gameObject.SetActive(true);
        panelStageMode.gameObject.SetActive(true);
        textFail.gameObject.SetActive(false);

        // The level, score and best score come from the managers. The star text starts at
        // GameInfo.Star.
        textStageModeLevel.text = $"等级 {MonoSingleton<StageModeManager>.Instance.LastStageId}";
        textStageModeScore.text = $"{MonoSingleton<GameInfo>.Instance.Score}";
        textStageModeBest.text = $"最高分 : {MonoSingleton<GameInfo>.Instance.BestScore}";
        textStar.text = MonoSingleton<GameInfo>.Instance.Star.ToString();
        star = MonoSingleton<GameInfo>.Instance.Star;

        if (Player.Instance.UsedContinue || !DalmevanSauce.IsRewardedVideoAvailable())
        {
            isAvailableRewardAds = false;
            panelRevive.SetActive(false);
        }
        else
        {
            isAvailableRewardAds = true;
            btnRevive.interactable = true;
            ShowReviveLife();
        }

        panel.transform.Translate(0, 1136, 0, Space.Self);

        Sequence seq = DOTween.Sequence();
        seq.Append(panel.transform.DOLocalMoveY(-10, 0.5f, false));
        seq.Append(panel.transform.DOLocalMoveY(0, 0.1f, false));
        seq.AppendCallback(delegate ()
        {
            // The star animation begins only after the panel has landed.
            ShowIncreaseStar();

            if (isAvailableRewardAds)
            {
                reviveTimer.Begin(() =>
                {
                    btnRevive.interactable = false;
                });
            }
        });
    }

    public void ShowIncreaseStar()
    {
        // No star is awarded after a continue.
        if (Player.Instance.UsedContinue)
            return;

        // With gainStar at 1 the loop runs once. Star i waits i × 0.2s, so a third star would
        // start at 0.4s.
        int gainStar = 1;
        for (int index = 0; index < gainStar; ++index)
        {
            float delay = index * 0.2f;
            
            Sequence seq = DOTween.Sequence();
            seq.AppendInterval(delay);

            seq.AppendCallback(delegate ()
            {
                // Spawned under the panel at the level text. It pops to 1.2 scale and back over
                // 0.2s, then flies to imageStar in 0.5s. There the counter goes up, and the star
                // fades and is destroyed after 0.1s.
                Image movingStar = Instantiate(starPrefab, panel.transform);
                movingStar.transform.SetPositionAndRotation(textStageModeLevel.transform.position, Quaternion.identity);

                Sequence seq2 = DOTween.Sequence();
                seq2.Append(movingStar.transform.DOScale(1.2f, 0.15f));
                seq2.Append(movingStar.transform.DOScale(1f, 0.05f));
                seq2.Append(movingStar.transform.DOMove(imageStar.transform.position, 0.5f, false));
                seq2.AppendCallback(delegate ()
                {
                    star++;
                    textStar.text = $"{star}";

                    movingStar.DOFade(0f, 0.1f);
                    Destroy(movingStar.gameObject, 0.1f);
                });
            });
        }
    }

    /// <summary>
    /// Refreshes the coin text from GameInfo.Coin; callers decide when to call it.
    /// </summary>
    public void UpdateCoin()
    {
        textCoin.text = $"{MonoSingleton<GameInfo>.Instance.Coin}";
    }
}
