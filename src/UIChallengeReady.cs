/*
 * Manages the pre-play info screen with challenge, race and word panels; each Show method
 * activates one panel and fills its texts. For race, a cohort check picks either a text layout or
 * a progress layout, where AI markers are placed along a line by race progress. OnChallenge
 * returns to the map without the slide, and OnHome leaves for the main state.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIChallengeReady : MonoBehaviour
{
	public void Show(string desc)
	{
		MyDebug.Log("dev--UIChallengeReady--Show");
		base.gameObject.SetActive(true);
		if (this.box != null)
		{
			this.box.SetActive(true);
		}
		this.panelChallenge.SetActive(true);
		this.panelRace.SetActive(false);
		this.msg.text = desc;
		if (this.top != null)
		{
			this.top.SetActive(false);
		}
		if (this.bottom != null)
		{
			this.bottom.SetActive(false);
		}
	}

	public void ShowRaceInfo(int track, string desc)
	{
		Debug.Log("dev-UIChallengeReady-ShowRaceInfo==" + desc);
		// The progress layout hides the box, resets the player camera and ball animation, and
		// shows one marker per AI.
		if (DalmevanSauce.GetPlayerCohort() == "CHANGE_UI_SKIN")
		{
			base.gameObject.SetActive(true);
			this.panelRace.SetActive(true);
			this.box.SetActive(false);
			this.textRaceNewTitle.text = string.Format("RACE {0}!", track);
			Debug.Log("dev--TMP字体是=" + this.textRaceNewTitle.font.name);
			Player.Instance.SetCameraAsNormal();
			Player.Instance.StopBallAnimation();
			// Init must run before Update. Markers are indexed by AI index, so the array needs at
			// least as many entries as aiList.
			this.InitRaceNewAIProgress(MonoSingleton<RaceManager>.Instance.aiList.Count);
			this.UpdateRaceNewAIProgress();
		}
		else
		{
			base.gameObject.SetActive(true);
			this.panelRace.SetActive(true);
			this.raceTrack.text = string.Format("轨道 {0}", track);
			this.raceDesc.text = desc;
		}
	}

	public void ShowWordInfo(string mission, string desc)
	{
		Debug.Log("dev-UIChallengeReady-ShowWordInfo==" + mission);
		base.gameObject.SetActive(true);
		this.panelWord.SetActive(true);
		this.wordMission.text = mission;
		this.wordDesc.text = desc;
		if (this.top != null)
		{
			this.top.SetActive(false);
		}
		if (this.bottom != null)
		{
			this.bottom.SetActive(false);
		}
	}

	public void OnChallenge()
	{
		base.gameObject.SetActive(false);
		// Passing false shows the map without the slide. This also hides the race resources that
		// OnRace showed.
		MonoSingleton<UI>.Instance.challengeMap.Show(false);
		MonoSingleton<RaceManager>.Instance.HideCreatedRes();
	}

	public void InitRaceNewAIProgress(int count)
	{
		// An empty marker array means this layout has no markers.
		if (this.raceNewAIProgress.Length < 1)
		{
			return;
		}
		for (int i = 0; i < this.raceNewAIProgress.Length; i++)
		{
			if (i < count)
			{
				this.raceNewAIProgress[i].gameObject.SetActive(true);
			}
			else
			{
				this.raceNewAIProgress[i].gameObject.SetActive(false);
			}
		}
	}

	public void UpdateRaceNewAIProgress()
	{
		if (this.raceNewAIProgress.Length < 1)
		{
			return;
		}
		for (int i = 0; i < MonoSingleton<RaceManager>.Instance.aiList.Count; i++)
		{
			// Example: progress 30 over a stage list length of 120 gives 0.25, clamped to 0..1.
			float newProgress = MonoSingleton<RaceManager>.Instance.aiList[i].GetCurrentRaceProgress() / MonoSingleton<RaceManager>.Instance.GetStageListLength();
			if (newProgress < 0f)
			{
				newProgress = 0f;
			}
			if (newProgress > 1f)
			{
				newProgress = 1f;
			}
			Vector3 deltaVec = this.raceCurrentPosToNew.rectTransform.localPosition - this.raceCurrentPosFromNew.rectTransform.localPosition;
			// Only x is scaled, so a marker sits at the To point's y and z, a fraction of the way
			// along x.
			deltaVec.x *= newProgress;
			this.raceNewAIProgress[i].rectTransform.localPosition = this.raceCurrentPosFromNew.rectTransform.localPosition + deltaVec;
			// Example: with 3 AIs, rank 1 gets 103 and rank 3 gets 101, so better ranks draw on
			// top; the player marker's 110 sits above them.
			this.raceNewAIProgress[i].GetComponent<Canvas>().sortingOrder = 100 + (MonoSingleton<RaceManager>.Instance.aiList.Count + 1) - MonoSingleton<RaceManager>.Instance.aiList[i].Rank;
		}
		this.raceCurrentPosNew.GetComponent<Canvas>().sortingOrder = 110;
	}

	public void OnHome()
	{
		MonoSingleton<GameInfo>.Instance.ForceNoAds = true;
		MonoSingleton<GameController>.Instance.gamestateInGame.OnGoMain();
	}

	public Text msg;

	public GameObject panelChallenge;

	public GameObject panelRace;

	public GameObject panelWord;

	public Text raceTrack;

	public Text raceDesc;

	public Text wordMission;

	public Text wordDesc;

	public GameObject box;

	public TextMeshProUGUI textRaceNewTitle;

	public GameObject top;

	public GameObject bottom;

	public Image raceCurrentPosNew;

	public Image raceCurrentPosFromNew;

	public Image raceCurrentPosToNew;

	public Image[] raceNewAIProgress;
}
