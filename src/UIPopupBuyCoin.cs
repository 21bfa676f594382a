/*
 * Coin purchase popup: writes the coin amount when a label is assigned, stores the callback as the
 * yes action, then opens the box.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPopupBuyCoin : MsgBox
{
	public Text textCoin;


	public void Show(int coin, System.Action callback)
	{
        MyDebug.Log("devlog--UIPopupBuyCoin--Show");
		if( textCoin != null )
		{
			textCoin.text = string.Format("{0}", coin);
		}
		onYes = callback;

		Show();
	}
}
