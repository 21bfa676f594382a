/*
 * Drives one stage node on the challenge map. Init turns the node's state and mode into a sprite:
 * locked, a per-mode current icon or the cleared badge. OnSelect opens the start popup for
 * unlocked nodes, and ShowCurrentStageFx plays the unlock animation. RACE-mode nodes work out
 * their own state in Init from conditionTargetBtn, so they must be initialised after that node.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UIChallengeMapButton : MonoBehaviour
{
	public void Init()
	{
		// Stops the pulse from an earlier ShowCurrentStageFx so loops don't stack.
		if (this.seqFx != null)
		{
			TweenExtensions.Kill(this.seqFx, false);
		}
		this.imgCleared.SetActive(false);
		// A race node with a condition stays locked until that node is CLEAR, then goes CLEAR or
		// CURRENT by its own saved record. Without a condition it only moves up to CLEAR.
		if (this.mode == GameMode.RACE)
		{
			if (this.conditionTargetBtn != null)
			{
				if (this.conditionTargetBtn.state == ChallengeState.CLEAR)
				{
					if (MonoSingleton<GameLogic>.Instance.GetInfo(this.mode, this.stageNumber).IsCleared())
					{
						this.state = ChallengeState.CLEAR;
					}
					else
					{
						this.state = ChallengeState.CURRENT;
					}
				}
				else
				{
					this.state = ChallengeState.LOCKED;
				}
			}
			else if (MonoSingleton<GameLogic>.Instance.GetInfo(this.mode, this.stageNumber).IsCleared())
			{
				this.state = ChallengeState.CLEAR;
			}
		}
		switch (this.state)
		{
		case ChallengeState.LOCKED:
			this.image.enabled = true;
			this.image.sprite = this.imgLocked;
			break;
		case ChallengeState.CURRENT:
			this.image.enabled = true;
			switch (this.mode)
			{
			case GameMode.CLASSIC:
				this.image.sprite = this.imgClassic;
				break;
			case GameMode.SPEED:
				this.image.sprite = this.imgSpeed;
				break;
			case GameMode.RACE:
				this.image.sprite = this.imgRace;
				break;
			case GameMode.WORD:
				this.image.sprite = this.imgWord;
				break;
			}
			break;
		case ChallengeState.CLEAR:
			// Only the badge is added; the image keeps its sprite and enabled flag.
			this.imgCleared.SetActive(true);
			break;
		}
	}

	public void OnSelect()
	{
		MonoSingleton<SoundFx>.Instance.PlayClick();
		if (this.state == ChallengeState.LOCKED)
		{
			MonoSingleton<UI>.Instance.noticePopup.Show("未解锁。", null, null);
			return;
		}
		// Recorded so GetPrevStageButton can find this node again.
		MonoSingleton<StageManager>.Instance.challengeLastStage = this.buttonNumber;
		MonoSingleton<UI>.Instance.challengeMapStartPopup.ShowChallengeMap(this.mode, this.stageNumber, this.buttonNumber);
	}

	public void ShowCurrentStageFx()
	{
		dcUtil.Log("ShowCurrentStageFx");
		this.state = ChallengeState.CURRENT;
		this.Init();
		// The effect is spawned as a sibling (10 units lower for race) and destroyed after 1 s.
		// From 0.5 s, non-race nodes pulse 1 to 1.1 to 1 every 0.5 s until the next Init kills it.
		DOTween.Sequence().AppendCallback(delegate
		{
			GameObject fx = UnityEngine.Object.Instantiate<GameObject>(this.fxObj, base.transform.parent);
			if (fx != null)
			{
				fx.SetActive(true);
				if (this.mode == GameMode.RACE)
				{
					fx.transform.localPosition = base.transform.localPosition + Vector3.down * 10f;
				}
				else
				{
					fx.transform.localPosition = base.transform.localPosition;
				}
				UnityEngine.Object.Destroy(fx, 1f);
			}
		}).AppendInterval(0.5f).AppendCallback(delegate
		{
			if (this.mode != GameMode.RACE)
			{
				this.seqFx = DOTween.Sequence();
				this.seqFx.Append(base.transform.DOScale(1.1f, 0.25f));
				this.seqFx.Append(base.transform.DOScale(1f, 0.25f));
				this.seqFx.SetLoops(-1);
			}
		});
	}

	public int stageNumber;

	public int buttonNumber;

	public ChallengeState state;

	public GameMode mode;

	public Image image;

	public GameObject imgCleared;

	public Sprite imgRace;

	public Sprite imgClassic;

	public Sprite imgSpeed;

	public Sprite imgWord;

	public Sprite imgLocked;

	private Sequence seqFx;

	public GameObject fxObj;

	/// <summary>
	/// For RACE nodes, the node that must be CLEAR before this one unlocks.
	/// </summary>
	public UIChallengeMapButton conditionTargetBtn;
}
