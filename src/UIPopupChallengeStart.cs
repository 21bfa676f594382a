/*
 * Confirmation popup shown before a challenge mission starts. Both entry points look up the
 * ChallengeInfo for mode and id, fill the title and description, open the MsgBox and register a
 * confirm callback. Word mode uses a separate panel that also has a subtitle. On confirm the
 * callback starts the mission through GameLogic, closes the calling screen, hides the ready screen
 * and opens challengeReady. Show serves the challenge list; ShowChallengeMap serves the map
 * screens and also switches icons and buttons per mode.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPopupChallengeStart : MsgBox
{
	public Text title;
	public Text msg;

	// wordmode only
	public GameObject wordPanel;
	public Text wordSubTitle;
	public Text wordMsg;

    public GameObject raceIcon;
    public GameObject stepIcon;

    public GameObject raceModeIcon;
    public GameObject stepBtn;
    public GameObject raceBtn;

    public void Show(GameMode mode, int id, int buttonNumber)
	{
		ChallengeInfo info = MonoSingleton<GameLogic>.Instance.GetInfo(mode, id);
        MyDebug.Log("devlog--UIPopupChallengeStart--Show==" + info.GetTitle(buttonNumber) + "描述" + info.GetDesc());
		// When info is null the labels keep their previous text, but the box is still shown and
		// the callback still registered.
		if( info != null )
		{
			if( mode != GameMode.WORD )
			{
				wordPanel.SetActive(false);
				msg.gameObject.SetActive(true);

				title.text = info.GetTitle(buttonNumber);
				msg.text = info.GetDesc();
			}
			else
			{
				wordPanel.SetActive(true);
				msg.gameObject.SetActive(false);

				title.text = info.GetTitle(buttonNumber);
				wordMsg.text = info.GetDesc();
				wordSubTitle.text = info.GetSubTitle();
			}
		}

		Show();

		// The lambda captures mode, id and info, so a later confirm starts the mission this call
		// was made for.
		SetCallback(()=>{
			MonoSingleton<GameLogic>.Instance.StartMission(mode, id);

			MonoSingleton<UI>.Instance.challenge.OnExit();
				
			MonoSingleton<UI>.Instance.ready.gameObject.SetActive(false);
			if( mode != GameMode.WORD )
			{
            MonoSingleton<UI>.Instance.challengeReady.Show(info.GetDesc());
			}
			else
			{
			MonoSingleton<UI>.Instance.challengeReady.ShowWordInfo(info.GetSubTitle(), info.GetDesc() );
			}
		} );
	}

    public void ShowChallengeMap(GameMode mode, int id, int buttonNumber)
    {
        ChallengeInfo info = MonoSingleton<GameLogic>.Instance.GetInfo(mode, id);
        Debug.Log("devlog--UIPopupChallengeStart--ShowChallengeMap==" + info.GetTitle(buttonNumber) + "描述" + info.GetDesc());
        if (info != null)
        {
            // SPEED shows the race icon and button; RACE shows the race button and race-mode icon;
            // WORD and all other modes show the step icon and button.
            switch (mode)
            {
                case GameMode.SPEED:
                {
                    wordPanel.SetActive(false);
                    msg.gameObject.SetActive(true);
                    title.text = info.GetTitle(buttonNumber);
                    msg.text = info.GetDesc();

                    stepIcon.SetActive(false);
                    stepBtn.SetActive(false);

                    raceIcon.SetActive(true);
                    raceBtn.SetActive(true);

                    raceModeIcon.SetActive(false);
                }
                    break;
                case GameMode.RACE:
                {
                    wordPanel.SetActive(false);
                    msg.gameObject.SetActive(true);
                    title.text = info.GetTitle(buttonNumber);
                    // Race mode shows a fixed message in place of info.GetDesc().
                    msg.text = "是最快的!";

                    stepIcon.SetActive(false);
                    stepBtn.SetActive(false);

                    raceIcon.SetActive(false);
                    raceBtn.SetActive(true);

                    raceModeIcon.SetActive(true);
                }
                    break;
                case GameMode.WORD:
                {
                    wordPanel.SetActive(true);
                    msg.gameObject.SetActive(false);

                    title.text = info.GetTitle(buttonNumber);
                    wordMsg.text = info.GetDesc();
                    wordSubTitle.text = info.GetSubTitle();

                    stepIcon.SetActive(true);
                    stepBtn.SetActive(true);

                    raceIcon.SetActive(false);
                    raceBtn.SetActive(false);

                    raceModeIcon.SetActive(false);
                }
                    break;
                default:
                {
                    wordPanel.SetActive(false);
                    msg.gameObject.SetActive(true);

                    title.text = info.GetTitle(buttonNumber);
                    msg.text = info.GetDesc();

                    stepIcon.SetActive(true);
                    stepBtn.SetActive(true);

                    raceIcon.SetActive(false);
                    raceBtn.SetActive(false);

                    raceModeIcon.SetActive(false);
                }
                    break;
            }
        }

        Show();

        SetCallback(() => {

            // The CHANGE_UI_SKIN cohort stops the ball animation and restores the normal camera
            // before the mission starts.
            if(DalmevanSauce.GetPlayerCohort()== "CHANGE_UI_SKIN")
            {
                Player.Instance.StopBallAnimation();
                Player.Instance.SetCameraAsNormal();
            }

            MonoSingleton<GameLogic>.Instance.StartMission(mode, id);
            // The map screen closed depends on cohort: challengeMap_Race for
            // ADD_RACE_IN_CHALLENGE, challengeMap otherwise.
            if (DalmevanSauce.GetPlayerCohort() == "ADD_RACE_IN_CHALLENGE")
            {
                MonoSingleton<UI>.Instance.challengeMap_Race.OnExit();
            }
            else
            {
                MonoSingleton<UI>.Instance.challengeMap.OnExit();
            }

            MonoSingleton<UI>.Instance.ready.gameObject.SetActive(false);
            if (mode != GameMode.WORD)
            {
                MonoSingleton<UI>.Instance.challengeReady.Show(info.GetDesc());
            }
            else
            {
                MonoSingleton<UI>.Instance.challengeReady.ShowWordInfo(info.GetSubTitle(), info.GetDesc());
            }
        });
    }
}
