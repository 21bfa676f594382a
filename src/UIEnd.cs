/*
 * Builds the end-of-run screen. Show reads score, best score, track and star totals from GameInfo
 * and Player, and decides whether a revive offer appears. It pops in badges for new records and
 * drops the panel in from above. When the drop finishes, a callback runs ShowIncreaseStar, which
 * flies one star per newly reached track into the star counter, and starts the revive countdown if
 * a rewarded video was available. The star and gainedStarCount fields persist between calls, so a
 * later Show only awards stars for tracks gained since the previous award.
 */
using UnityEngine;

using UnityEngine.UI;

using DG.Tweening;





public class UIEnd : MonoBehaviour {





    public Image panel;

    public Image newBest;

    public Text score;

    public Text bestScore;

    public Text track;

    public Image newBestTrack;

    public Text textStar;

    public Image starPrefab;

    public Image imageStar;

    private int star;

    private int gainedStarCount;

    public GameObject panelCoin;

    public Text textCoin;

    public GameObject panelGem;

    public GameObject bestParticle;

    public GameObject trackParticle;



    public ActionRadial reviveTimer;

    public Button btnRevive;

    public GameObject panelRevive;

    public Text textCurrentReviveLife;



    public GameObject buyReviveLife;

    public GameObject reviveByLife;

    public GameObject reviveCoin;

    public GameObject positive_particle;
    public GameObject panelContinue;
    public GameObject panelContinueButton;

    /// <summary>
    /// Set in Show and read later by the panel drop-in callback, which starts the revive countdown
    /// only when this is true.
    /// </summary>
    bool isAvailableRewardAds = true;

    public void Show(){

        MyDebug.Log("dbg--UIEnd--Show");

        gameObject.SetActive(true);

        // The revive offer is hidden once a continue has been used or no rewarded video is ready;
        // otherwise ShowReviveLife picks which revive UI is visible.
        if (Player.Instance.UsedContinue || !DalmevanSauce.IsRewardedVideoAvailable()) {

            isAvailableRewardAds = false;

            panelRevive.SetActive(false);

        }else{

			isAvailableRewardAds = true;

            ShowReviveLife();

        }



        // Zero means the counter has not been seeded yet; once seeded, later Show calls keep the
        // locally incremented value instead of re-reading GameInfo.
        if (star == 0) {

            star = GameInfo.Instance.Star;

        }

		textStar.text = string.Format("{0}", star);

		if (GameInfo.bUseCoin) {

			panelCoin.SetActive(true);

			panelGem.SetActive(false);

			UpdateCoin();

		}



        score.text = string.Format("{0}", (int)GameInfo.Instance.Score);

        bestScore.text = string.Format("最高分: {0}", GameInfo.Instance.BestScore);



        if (GameInfo.Instance.NewBest){

            newBest.gameObject.SetActive(true);

			// Starts at zero scale so the sequence below can pop it in; the plain best-score text
			// is hidden because the badge takes its place.
			newBest.transform.localScale = Vector3.zero;

            bestScore.gameObject.SetActive(false);

            // Waits 0.7s, plays the sound, grows to 1.1 over 0.2s, then snaps to 0.9 and 1 in
            // 0.01s each for a quick bounce.
            Sequence sq0 = DOTween.Sequence();

            sq0.AppendInterval(0.7f);

            sq0.AppendCallback(() =>

            {

                dcUtil.PlaySound(SoundFx.Instance.deathAwardPopup);

            });

            sq0.Append(newBest.transform.DOScale(1.1f, 0.2f));

			sq0.Append(newBest.transform.DOScale(0.9f, 0.01f));

			sq0.Append(newBest.transform.DOScale(1f, 0.01f));



        }else{

            newBest.gameObject.SetActive(false);

        }



		track.text = $"道路 {Player.Instance.Track}";



        if (GameInfo.Instance.NewBestTrack) {

			newBestTrack.gameObject.SetActive(true);

			newBestTrack.transform.localScale = Vector3.zero;

            Sequence sq1 = DOTween.Sequence();

			// This 0.9s delay is 0.2s longer than the best-score badge's, so the two popups play
			// one after the other.
			sq1.AppendInterval(0.9f);

            sq1.AppendCallback(() =>

            {

                dcUtil.PlaySound(SoundFx.Instance.deathAwardPopup);



            });

            sq1.Append(newBestTrack.transform.DOScale(1.1f, 0.2f));

			sq1.Append(newBestTrack.transform.DOScale(0.9f, 0.01f));

			sq1.Append(newBestTrack.transform.DOScale(1f, 0.01f));



		}else{

			newBestTrack.gameObject.SetActive(false);

		}

        if (DalmevanSauce.GetPlayerCohort() == "CHANGE_UI_SKIN")
        {
            panelContinue.SetActive(false);
            panelContinueButton.SetActive(true);
        }
		// Shifts the panel up by 1136 units in its own space, then tweens local Y to -10 over 0.5s
		// and back to 0 over 0.1s for a slight overshoot.
		panel.transform.Translate(0f, 1136f, 0f, Space.Self);

        Sequence pse = DOTween.Sequence();

        pse.Append(panel.transform.DOLocalMoveY(-10f, 0.5f, false));

        pse.Append(panel.transform.DOLocalMoveY(0f, 0.1f, false));

        // The star flight and revive countdown wait until the panel has settled; when the
        // countdown completes, the revive button stops accepting presses.
        pse.AppendCallback(() =>

            {

                ShowIncreaseStar();



                if (isAvailableRewardAds) {

                    // Begin timecount revive

					reviveTimer.Begin(() =>

					{

						btnRevive.interactable = false;

                    });

                }



            });



		// The label is found by hierarchy path and only set when that path exists.
		if(transform.Find ("Panel/PanelRevive/ImageBuyReviveHeart/Button/Text")) {

			transform.Find ("Panel/PanelRevive/ImageBuyReviveHeart/Button/Text").GetComponent<Text>().text = "¥ 8";

		}

    }



	// 增加星星的效果

	public void ShowIncreaseStar()

	{

		// In coin mode no stars are awarded.
		if (GameInfo.bUseCoin) return;

		// Example: Track 5 with gainedStarCount 3 gives 2 stars and stores 5; a result of zero or
		// less leaves the loop empty.
		int increaseTrack = Player.Instance.Track - gainedStarCount;

        gainedStarCount = Player.Instance.Track;

		for (int i = 0; i < increaseTrack; i++)

		{

			Sequence sq = DOTween.Sequence();

			// Staggers the stars by 0.2s each: i=0 starts at once, i=1 after 0.2s.
			sq.AppendInterval(i * 0.2f);

			sq.AppendCallback(() =>

			{

				// Each star is cloned under the panel at the track label, bounces, then moves to
				// imageStar over 0.5s. The counter goes up only when a star lands, so the shown
				// total rises one per arrival.
				Image movingStar = Instantiate(starPrefab, panel.transform);

				movingStar.transform.SetPositionAndRotation(track.transform.position, Quaternion.identity);



                Sequence sq1 = DOTween.Sequence();

                sq1.Append(movingStar.transform.DOScale(1.2f, 0.15f));

                sq1.Append(movingStar.transform.DOScale(1f, 0.05f));

                sq1.Append(movingStar.transform.DOMove(imageStar.transform.position, 0.5f));

                sq1.AppendCallback(() =>

                {

                    star++;

                    textStar.text = string.Format("{0}", star);

                    movingStar.DOFade(0, 0.1f);

                });

			});



		}

	}



    public void ShowReviveLife(){



        // For this cohort a separate revive screen is shown and this panel's revive section is
        // hidden; otherwise the choice is between spending a stored revive life and buying one.
        if (DalmevanSauce.GetPlayerCohort() == "NEW_LOSE_SCREEN"){

            MonoSingleton<UI>.Instance.revive.Show();



            panelRevive.SetActive(false);



        }else{

			if (GameInfo.Instance.ReviveLife > 0)

			{

				buyReviveLife.SetActive(false);

				reviveByLife.SetActive(true);

				textCurrentReviveLife.text = string.Format("{0}", GameInfo.Instance.ReviveLife);

			}else{

				buyReviveLife.SetActive(true);

				reviveByLife.SetActive(false);

			}

        }



    }



    public void UpdateCoin(){

		textCoin.text = string.Format("{0}", GameInfo.Instance.Coin);

    }





#region hidden some pop up



    /// <summary>
    /// Recursively activates the parent and every descendant, logging each child's name.
    /// </summary>
    void OnShowChild(Transform parent){



        if(parent != null){

            parent.gameObject.SetActive(true);



            for (int i = 0; i < parent.childCount; i++)

            {

                MyDebug.Log("父对象的名字是" + parent.name + "子对象的名字是" + parent.GetChild(i).name);

                OnShowChild(parent.GetChild(i));

            }

        }





    }



    void OnShowText(Transform parent){



        if(parent != null){



            Text[] texts;

            // GetComponentsInChildren also returns a component on the parent itself and skips
            // inactive objects by default.
            texts = parent.transform.GetComponentsInChildren<Text>();



            for (int i = 0; i < texts.Length; i++)

            {



                MyDebug.Log("字体父对象的名字是：" + texts[i].transform.parent.name + "字体的名字是：" + texts[i].transform.name + "字体是" + texts[i].text);

            }



        }



    }



    void OnShowImage(Transform parent){



        if(parent != null){



            Image[] imageArr;

            imageArr = parent.transform.GetComponentsInChildren<Image>();



            for (int i = 0; i < imageArr.Length; i++)

            {

                // Images without a sprite are skipped, because reading sprite.name would throw on
                // them.
                if(imageArr[i].sprite != null){

                    MyDebug.Log("Image字体父对象的名字是：" + imageArr[i].transform.parent.name + "Image字体的名字是：" + imageArr[i].transform.name + "Image字体是" + imageArr[i].sprite.name);

                }

            }



        }



    }





#endregion



}
