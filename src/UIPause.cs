/*
 * Pause screen. Show sets the camera's GrayScale amount to 1 and shows the retry panel in race
 * mode or the normal panel otherwise. OnRaceRetry flags an immediate race start, restores time
 * scale 1 and calls RaceManager.OnGoMain.
 */
using UnityEngine;

public class UIPause : MonoBehaviour
{
	
	public GameObject panel;
    public GameObject panelTestRetry;

	public void Show()
	{
        MyDebug.Log("devlog--UIPause--Show");
		gameObject.SetActive(true);
		Camera.main.GetComponent<GrayScale>().ScaleAmount = 1f;

        if (GameLogic.gameMode == GameMode.RACE)
        {
            panelTestRetry.SetActive(true);
            panel.SetActive(false);
        }
        else
        {
            panelTestRetry.SetActive(false);
            panel.SetActive(true);
        }
	}

    public void OnRaceRetry()
    {
        GameController.bBeginRaceImmediately = true;
        Time.timeScale = 1f;
        MonoSingleton<RaceManager>.Instance.OnGoMain();
    }
}
