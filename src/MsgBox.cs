/*
 * Popup dialog. A Show overload fills the message, title or button labels and stores the yes/no
 * callbacks. Show then activates the object, registers it with GameInfo's popup list and plays a
 * scale pulse on box. OnYes and OnNo play a click sound, remove the popup from that list and run
 * the close animation, which deactivates the object.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using DG.Tweening;

public class MsgBox : MonoBehaviour
{
    public Text text;
    public Text textTitle;
    public Image box;
    public Text textYes;
    public Text textNo;

    protected Action onYes;
    protected Action onNo;

    public void Show()
    {
        // Read before SetActive, so a popup that is already showing is registered again without
        // replaying the pulse.
        bool active = isActiveAndEnabled;
        gameObject.SetActive(true);
        GameInfo.Instance.AddPopup(this);
        
        if (active == false)
            ShowAnimation();
    }

    public virtual void ShowAnimation()
    {
        if (box)
        {
            // Scales box to 1.1 and back to 1.0 at 0.1 s each, 0.2 s in all; CloseAnimation plays
            // the same pulse before deactivating.
            Sequence seq = DOTween.Sequence();
            seq.Append(box.rectTransform.DOScale(1.1f, 0.1f));
            seq.Append(box.rectTransform.DOScale(1.0f, 0.1f));
        }
    }

    public virtual void CloseAnimation(Action callback)
    {
        if (box)
        {
            Sequence seq = DOTween.Sequence();
            seq.Append(box.rectTransform.DOScale(1.1f, 0.1f));
            seq.Append(box.rectTransform.DOScale(1.0f, 0.1f));
            seq.AppendCallback(()=>
            {
                gameObject.SetActive(false);
                if (callback != null)
                    callback();
            });
        }
        else
        {
            gameObject.SetActive(false);
            if (callback != null)
                callback();
        }
    }

    public void Show(string msg, Action yes = null, Action no = null)
    {
        if (text)
            text.text = msg;
        onYes = yes;
        onNo = no;
        Show();
    }

    public void Show(string title, string msg, Action yes, Action no)
    {
        if (textTitle)
            textTitle.text = title;
        if (text)
            text.text = msg;
        onYes = yes;
        onNo = no;
        Show();
    }

    /// <summary>
    /// fSize of 0 or less keeps the current font size, and an empty tYes or tNo keeps that button's
    /// current label.
    /// </summary>
    public void Show(string msg, int fSize, string tYes, string tNo, Action yes, Action no = null)
    {
        if (text)
        {
            text.text = msg;
            if (fSize > 0)
                text.fontSize = fSize;
        }

        if (textYes != null && tYes.Length > 0)
            textYes.text = tYes;

        if (textNo != null && tNo.Length > 0)
            textNo.text = tNo;
        onYes = yes;
        onNo = no;
        Show();
    }

    public void SetCallback(Action callback)
    {
        onYes = callback;
    }

    public void OnYes()
    {
        SoundFx.Instance.PlayClick();

        // The yes callback runs only after the close animation. It is cleared before it is called,
        // so a callback that reopens this box with a new onYes keeps that new callback.
        OnClose(()=> 
        { 
            if (onYes != null)
            {
                Action yes = onYes;
                onYes = null;
                yes();
            }
        });
    }

    public void OnNo()
    {
        SoundFx.Instance.PlayClick();
        // Unlike OnYes, the no callback runs at once, before the close animation starts.
        if (onNo != null)
        {
            onNo();
            onNo = null;
        }

        OnClose(null);
    }

    public void OnClose(Action callback)
    {
        GameInfo.Instance.popupList.Remove(this);

        CloseAnimation(callback);
    }
}
