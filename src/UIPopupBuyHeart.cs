/*
 * Heart purchase popup: shows the current ReviveLife count when a label is assigned, stores the
 * callback as the yes action, then opens the box.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPopupBuyHeart : MsgBox
{
	public Text heart;


	public void Show(System.Action callback)
	{
        MyDebug.Log("devlog--UIPopupBuyHeart--Show");
		if( heart != null )
		{
			heart.text = string.Format("{0}", MonoSingleton<GameInfo>.Instance.ReviveLife);
		}
		onYes = callback;

		Show();
	}
}
