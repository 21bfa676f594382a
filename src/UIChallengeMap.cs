/*
 * Builds and animates the challenge stage map. Show reads the saved progress index
 * LastChallengeStage and gives each map button a LOCKED, CURRENT or CLEAR state. It also hides
 * clouds per block of nine stages, scrolls to the current button and slides the panel in. When
 * StageManager.bChallengeClear is set, the just-cleared button stays CURRENT and the next one
 * LOCKED until a timed DOTween sequence plays the clear effect, flips their states and lifts the
 * touch blocker; the flag is then reset. OnExit slides the panel out and destroys the spawned
 * effect, while OnMain and OnRace route away from the map.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UIChallengeMap : MonoBehaviour
{
	public void Show(bool bAnimate = true)
	{
		MyDebug.Log("dev--UIChallengeMap--Show");
		base.gameObject.SetActive(true);
		// Scrolling stays off during layout and the slide-in, and is turned back on in the
		// sequence's first callback.
		this.scrollRect.enabled = false;
		if (this.curCount != null)
		{
			this.curCount.text = string.Format("{0}", MonoSingleton<GameLogic>.Instance.GetChallengeClearCount());
		}
		if (this.maxCount != null)
		{
			this.maxCount.text = string.Format("{0}", MonoSingleton<GameLogic>.Instance.GetChallengeTableCount());
		}
		if (this.textCoin != null)
		{
			this.textCoin.text = MonoSingleton<GameInfo>.Instance.Coin.ToString();
		}
		this.SetShowedNewStage();
		this.SetCloud();
		// The touch blocker goes up here and is lowered by the closing callback; in the clear case
		// that happens only after the effect sequence ends.
		MonoSingleton<UI>.Instance.blockTouch.gameObject.SetActive(true);
		UIChallengeMapButton scrollTarget = null;
		for (int i = 0; i < this.buttons.Length; i++)
		{
			UIChallengeMapButton button = this.buttons[i];
			// buttonNumber is 1-based, so button i stands for stage i+1, the same numbering as
			// LastChallengeStage.
			button.buttonNumber = i + 1;
			if (MonoSingleton<StageManager>.Instance.bChallengeClear)
			{
				// Example: with LastChallengeStage = 5 after a clear, index 3 (button 4) becomes
				// lastClearStage and index 4 (button 5) is the new frontier.
				if (MonoSingleton<GameInfo>.Instance.LastChallengeStage - 2 == i)
				{
					this.lastClearStage = button;
				}
			}
			// Example: with LastChallengeStage = 3, indices 0 and 1 are CLEAR, index 2 is the
			// frontier and index 3 onward is LOCKED.
			if (MonoSingleton<GameInfo>.Instance.LastChallengeStage - 1 < i)
			{
				button.state = ChallengeState.LOCKED;
			}
			else if (MonoSingleton<GameInfo>.Instance.LastChallengeStage - 1 == i)
			{
				// In the clear case the frontier is shown LOCKED and the previous button is
				// switched back to CURRENT, so the later animation can reveal the step forward.
				// That previous button was already set on the loop's earlier pass.
				if (MonoSingleton<StageManager>.Instance.bChallengeClear)
				{
					button.state = ChallengeState.LOCKED;
					this.nextStage = button;
					scrollTarget = this.lastClearStage;
					if (this.lastClearStage != null)
					{
						this.lastClearStage.state = ChallengeState.CURRENT;
						this.lastClearStage.Init();
					}
				}
				else
				{
					button.state = ChallengeState.CURRENT;
					scrollTarget = button;
				}
			}
			else
			{
				button.state = ChallengeState.CLEAR;
			}
			// For RACE-mode buttons, Init may replace the state set above.
			button.Init();
		}
		// Race buttons are initialised after the main loop so the states of their condition
		// buttons are final.
		if (this.raceButtons != null)
		{
			for (int j = 0; j < this.raceButtons.Length; j++)
			{
				this.raceButtons[j].Init();
			}
		}
		RectTransform component = base.GetComponent<RectTransform>();
		if (component)
		{
			// Zero is the bottom of the content, which is kept when there is no scroll target.
			this.scrollRect.verticalNormalizedPosition = 0f;
			if (scrollTarget != null)
			{
				// Maps the button's local y to a normalized scroll value. Example: y = -1500,
				// viewport 1000, content 3000 gives curPos = -1000, contentHeight = 2000, and
				// (2000-1000)/2000 = 0.5.
				float curPos = scrollTarget.transform.localPosition.y + this.scrollRect.viewport.rect.height * 0.5f;
				float contentHeight = this.scrollRect.content.rect.height - this.scrollRect.viewport.rect.height;
				float normalised_y = (contentHeight + curPos) / contentHeight;
				if (normalised_y < 0f)
				{
					normalised_y = 0f;
				}
				else if (normalised_y > 1f)
				{
					normalised_y = 1f;
				}
				this.scrollRect.verticalNormalizedPosition = normalised_y;
			}
			// The first child is the sliding panel; when animating, it starts 640 units to the
			// left.
			Transform child = component.GetChild(0);
			if (bAnimate)
			{
				child.localPosition = new Vector3(-640f, 0f, 0f);
			}
			// With bAnimate false the sequence holds only the callback, which then runs without
			// any slide.
			DG.Tweening.Sequence sequence = DOTween.Sequence();
			if (bAnimate)
			{
				sequence.Append(child.DOLocalMoveX(0f, 0.2f, false));
			}
			sequence.AppendCallback(delegate
			{
				this.scrollRect.enabled = true;
				if (MonoSingleton<StageManager>.Instance.bChallengeClear)
				{
					// The effect is spawned as a sibling of the cleared button at its position and
					// kept in usedClearFx so OnExit can destroy it.
					this.usedClearFx = UnityEngine.Object.Instantiate<GameObject>(this.clearFx, this.lastClearStage.transform.parent);
					if (this.usedClearFx != null)
					{
						this.usedClearFx.SetActive(true);
						this.usedClearFx.transform.localPosition = this.lastClearStage.transform.localPosition;
						if (this.nextStage != null)
						{
							// Timeline: the first sound plays at 0.4 s. At 2.1 s the cleared
							// button turns CLEAR, the next button and the race buttons tied to the
							// cleared one get the current-stage effect, and the second sound
							// plays. At 3.6 s touch is unblocked.
							DOTween.Sequence().AppendInterval(0.4f).AppendCallback(delegate
							{
								MonoSingleton<SoundFx>.Instance.PlayChallengeWinning1();
							}).AppendInterval(0.4f).AppendInterval(1.3f).AppendCallback(delegate
							{
								this.lastClearStage.state = ChallengeState.CLEAR;
								this.lastClearStage.Init();
								this.nextStage.ShowCurrentStageFx();
								MonoSingleton<SoundFx>.Instance.PlayChallengeWinning2();
								if (this.raceButtons != null)
								{
									for (int k = 0; k < this.raceButtons.Length; k++)
									{
										if (this.raceButtons[k].conditionTargetBtn == this.lastClearStage)
										{
											this.raceButtons[k].ShowCurrentStageFx();
										}
									}
								}
							}).AppendInterval(1.5f).AppendCallback(delegate
							{
								MonoSingleton<UI>.Instance.blockTouch.gameObject.SetActive(false);
								MonoSingleton<UI>.Instance.ready.CheckNewItem();
							});
						}
						else
						{
							MonoSingleton<UI>.Instance.blockTouch.gameObject.SetActive(false);
							MonoSingleton<UI>.Instance.ready.CheckNewItem();
						}
					}
					// Resetting the flag here stops a later Show from replaying the clear
					// animation.
					MonoSingleton<StageManager>.Instance.bChallengeClear = false;
				}
				else
				{
					MonoSingleton<UI>.Instance.blockTouch.gameObject.SetActive(false);
					MonoSingleton<UI>.Instance.ready.CheckNewItem();
				}
				// The start popup reopens for the button recorded by OnSelect, and prevStageId is
				// zeroed so this happens once.
				if (UIChallenge.prevStageId > 0)
				{
					UIChallengeMapButton prevStageButton = this.GetPrevStageButton();
					MonoSingleton<UI>.Instance.challengeMapStartPopup.ShowChallengeMap(prevStageButton.mode, prevStageButton.stageNumber, prevStageButton.buttonNumber);
					UIChallenge.prevStageId = 0;
				}
			});
		}
	}

	/// <summary>
	/// Converts the 1-based button number stored in challengeLastStage to an array index, returning
	/// null past the end. Example: with 27 buttons, 28 gives 27 &lt;= 27 and so null.
	/// </summary>
	public UIChallengeMapButton GetPrevStageButton()
	{
		if (this.buttons.Length <= MonoSingleton<StageManager>.Instance.challengeLastStage - 1)
		{
			return null;
		}
		return this.buttons[MonoSingleton<StageManager>.Instance.challengeLastStage - 1];
	}

	/// <summary>
	/// Same lookup, keyed by LastChallengeStage.
	/// </summary>
	public UIChallengeMapButton GetCurrentStageButton()
	{
		if (this.buttons.Length <= MonoSingleton<GameInfo>.Instance.LastChallengeStage - 1)
		{
			return null;
		}
		return this.buttons[MonoSingleton<GameInfo>.Instance.LastChallengeStage - 1];
	}

	/// <summary>
	/// The ready screen's challenge button is refreshed first. The panel then slides 640 units left
	/// in 0.2 s, the clear effect is destroyed, and the panel is put back at 0 so a later Show
	/// without animation starts in place.
	/// </summary>
	public void OnExit()
	{
		MonoSingleton<UI>.Instance.ready.UpdateChallengeButton();
		RectTransform component = base.GetComponent<RectTransform>();
		if (component)
		{
			Transform panel = component.GetChild(0);
			DG.Tweening.Sequence sequence = DOTween.Sequence();
			sequence.Append(panel.DOLocalMoveX(-640f, 0.2f, true));
			sequence.AppendCallback(delegate
			{
				if (this.usedClearFx != null)
				{
					UnityEngine.Object.Destroy(this.usedClearFx);
				}
				panel.localPosition = new Vector3(0f, 0f, 0f);
				base.gameObject.SetActive(false);
			});
		}
	}

	/// <summary>
	/// A map loaded as the race map leaves for the main game state with ads suppressed; otherwise
	/// it just closes.
	/// </summary>
	public void OnMain()
	{
		if (this.bLoadedRaceMap)
		{
			MonoSingleton<GameInfo>.Instance.ForceNoAds = true;
			MonoSingleton<GameController>.Instance.gamestateInGame.OnGoMain();
			return;
		}
		this.OnExit();
	}

	private void SetShowedNewStage()
	{
		MonoSingleton<ClassicManager>.Instance.SetShowedStage();
		MonoSingleton<SpeedManager>.Instance.SetShowedStage();
		MonoSingleton<WordManager>.Instance.SetShowedStage();
	}

	/// <summary>
	/// Example: LastChallengeStage 19 gives 18 / 9 = 2 in integer division, so clouds 0 and 1 stay
	/// hidden and cloud 2 onward show.
	/// </summary>
	private void SetCloud()
	{
		for (int i = 0; i < this.clouds.Length; i++)
		{
			this.clouds[i].SetActive(false);
		}
		int hiddenClouds = (MonoSingleton<GameInfo>.Instance.LastChallengeStage - 1) / 9;
		for (int j = 0; j < this.clouds.Length; j++)
		{
			if (hiddenClouds < j + 1)
			{
				this.clouds[j].SetActive(true);
			}
		}
	}

	/// <summary>
	/// After confirmation, progress goes back to stage 1 and the map is rebuilt with animation.
	/// </summary>
	public void OnResetChallenge()
	{
		MonoSingleton<UI>.Instance.msgPopup.Show("要重置进度吗?", delegate
		{
			MonoSingleton<GameInfo>.Instance.LastChallengeStage = 1;
			MonoSingleton<UI>.Instance.challengeMap.Show(true);
		}, null);
	}

	/// <summary>
	/// If this is not the race map, control passes to the ready screen's OnRace. Otherwise the
	/// challenge ready screen and the race resources kept by RaceManager are shown.
	/// </summary>
	public void OnRace()
	{
		base.gameObject.SetActive(false);
		if (!this.bLoadedRaceMap)
		{
			MonoSingleton<UI>.Instance.ready.OnRace(true);
			return;
		}
		base.gameObject.SetActive(false);
		MonoSingleton<UI>.Instance.challengeReady.gameObject.SetActive(true);
		MonoSingleton<RaceManager>.Instance.ShowCreatedRes();
	}

	public ScrollRect scrollRect;

	public GameObject content;

	public Text curCount;

	public Text maxCount;

	public GameObject clearFx;

	/// <summary>
	/// Instance of clearFx made by the last clear animation.
	/// </summary>
	private GameObject usedClearFx;

	public UIChallengeMapButton[] buttons;

	public UIChallengeMapButton[] raceButtons;

	/// <summary>
	/// Set only in the clear case; it is the button revealed as the new frontier.
	/// </summary>
	private UIChallengeMapButton nextStage;

	private UIChallengeMapButton lastClearStage;

	public GameObject[] clouds;

	public GameObject btnReset;

	public Text textCoin;

	/// <summary>
	/// Chooses how OnMain and OnRace leave the map.
	/// </summary>
	public bool bLoadedRaceMap;
}
