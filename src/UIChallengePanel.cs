/*
 * Fills two labels with the cleared and total stage counts that GameLogic reports for one mode.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIChallengePanel : MonoBehaviour
{
	public void Show()
	{
		MyDebug.Log("dev--UIChallengePanel--Show");
		this.curCount.text = string.Format("{0}", MonoSingleton<GameLogic>.Instance.GetClearCount(this.mode));
		this.maxCount.text = string.Format("{0}", MonoSingleton<GameLogic>.Instance.GetTableCount(this.mode));
	}

	public Text curCount;

	public Text maxCount;

	public GameMode mode;
}
