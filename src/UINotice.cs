/*
 * Shows a notice banner with a sprite and message. It slides in from above, holds, slides back and
 * deactivates itself. A banner click runs the callback stored by the latest Show.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System;

public class UINotice : MonoBehaviour
{
	public RectTransform panel;
	public Image imgSkin;
	public Text text;
	
	Action callback;
	Sequence sequence;


	public void Show(Sprite img, string msg, float delay, Action cb)
	{
        MyDebug.Log("devlog--UINotice--Show==" + msg);

		gameObject.SetActive(true);
		imgSkin.sprite = img;
        text.text = msg;

		callback = cb;

		// The offset scales with screen height against 1136, e.g. height 2272 gives y = 300.
		float ratio = Screen.height / 1136f;
		float y = 150 * ratio;
		panel.localPosition = new Vector3(0, y, 0);
		
		// Killing the running sequence lets a new notice restart the timeline cleanly: wait for
		// delay, 0.3 s in, 1.5 s hold, 0.3 s out, then hide.
		if (sequence != null)
			sequence.Kill();
		sequence = DOTween.Sequence();
		sequence.AppendInterval(delay);
		sequence.Append(panel.DOLocalMoveY(0, 0.3f));
		sequence.AppendInterval(1.5f);
		sequence.Append(panel.DOLocalMoveY(y, 0.3f));
		sequence.AppendCallback(()=>{
			
			gameObject.SetActive(false);
		});
	}

	public void OnClickBanner()
	{
		if( callback != null)
		{
			callback();
		}
	}
}
