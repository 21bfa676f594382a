/*
 * Shows the pre-start screen; after one second it opens the in-game UI, sets up the minimap,
 * zeroes the score and reveals the tap panel.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using TMPro;

public class UISimpleReady : MonoBehaviour 
{
	public GameObject panel;


	public void Show()
	{
        MyDebug.Log("dev--UISimpleReady--Show");

        // Activated first, because Unity cannot start a coroutine on an inactive object.
        gameObject.SetActive(true);
		StartCoroutine(RoutineShowTapToStart());
	}
		
	IEnumerator RoutineShowTapToStart()
	{
		yield return new WaitForSeconds(1f);
		MonoSingleton<UI>.Instance.ingame.Show ();
		MonoSingleton<StageManager>.Instance.InitMinimap();
        MonoSingleton<UI>.Instance.ingame.UpdatePoint(0);

        ShowTapToStart ();


	}

	public void ShowTapToStart()
	{
		panel.SetActive (true);
	}

	public void OnStart()
	{
		gameObject.SetActive (false);
		MonoSingleton<GameController>.Instance.gamestateReady.End ();
	}

}
