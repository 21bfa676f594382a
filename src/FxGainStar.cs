/*
 * Floating screen-space text effects. Each method converts a world point to screen space with the
 * main camera, places textPoint some pixels above it and raises it 50 px over 0.5 s. A DOTween
 * sequence waits 0.25 s, fades the text over 0.25 s and then runs the optional callback. Where
 * destruction is enabled, the object is destroyed after 1.5 s. ShowGainWord instead flies a single
 * character into its slot in the in-game word text.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class FxGainStar : MonoBehaviour
{
    public Text textPoint;
    public Text textPerfect;
    
    /// <summary>
    /// Alpha is reset to 1 because an earlier fade leaves it at 0; the fade starts at 0.25 s and
    /// the callback fires at 0.5 s, while the 0.5 s rise runs alongside.
    /// </summary>
    public void Show(int point, Vector3 worldPos, Action callback = null, bool bDestroy = true)
    {
        gameObject.SetActive(true);
        var pos = Camera.main.WorldToScreenPoint(worldPos);
        textPoint.transform.localPosition = Vector3.zero;
        textPoint.transform.position = pos + new Vector3(0, 50, 0);
        Color color = textPoint.color;
        color.a = 1;
        textPoint.color = color;
        textPoint.text = $"+{point}";
        textPoint.transform.DOBlendableLocalMoveBy(new Vector3(0, 50, 0), 0.5f);
        Sequence seq = DG.Tweening.DOTween.Sequence();
        seq.AppendInterval(0.25f);
        seq.AppendCallback(() => { textPoint.DOFade(0, 0.25f); });
        seq.AppendInterval(0.25f);
        seq.AppendCallback(() =>
        {
            if (callback != null) callback();
        });
        
        // Destroying at 1.5 s lets the 0.5 s animation and the callback finish first; with
        // bDestroy false the object stays active with its text faded out.
        if (bDestroy)
            Destroy(gameObject, 1.5f);
    }

    /// <summary>
    /// Uses the default bDestroy, so the effect is always destroyed.
    /// </summary>
    public void ShowPoint(int point, Vector3 worldPos, Action callback = null)
    {
        Show(point, worldPos, callback);
    }

    /// <summary>
    /// Same timing as Show, and also sets textPerfect and fades it together with textPoint.
    /// </summary>
    public void ShowPerfect(int point, string text, Vector3 worldPos, Action callback = null, bool bDestroy = true)
    {
        Debug.Log("lordetec-FxGainStar-ShowPerfect==" + text);
        gameObject.SetActive(true);
        var pos = Camera.main.WorldToScreenPoint(worldPos);
        textPoint.transform.localPosition = Vector3.zero;
        textPoint.transform.position = pos + new Vector3(0, 50, 0);
        Color color = textPoint.color;
        color.a = 1;
        textPoint.color = color;
        textPoint.text = $"+{point}";
        textPoint.transform.DOBlendableLocalMoveBy(new Vector3(0, 50, 0), 0.5f);
        
        textPerfect.text = text;
        Sequence seq = DG.Tweening.DOTween.Sequence();
        seq.AppendInterval(0.25f);
        seq.AppendCallback(() => { textPoint.DOFade(0, 0.25f);
            textPerfect.DOFade(0, 0.25f);
        });
        seq.AppendInterval(0.25f);
        seq.AppendCallback(() =>
        {
            if (callback != null) callback();
        });
        
        if (bDestroy)
            Destroy(gameObject, 1.5f);
    }
    
    /// <summary>
    /// Shows only the given string in textPoint, 100 px above the point instead of 50; textPerfect
    /// is faded but its text is not changed.
    /// </summary>
    public void ShowPerfect(string text, Vector3 worldPos, Action callback = null, bool bDestroy = true)
    {
        Debug.Log("lordetec--FxGainStar--ShowPerfect2==" + text);
        gameObject.SetActive(true);
        var pos = Camera.main.WorldToScreenPoint(worldPos);
        textPoint.transform.localPosition = Vector3.zero;
        textPoint.transform.position = pos + new Vector3(0, 100, 0);
        Color color = textPoint.color;
        color.a = 1;
        textPoint.color = color;
        textPoint.text = text;
        textPoint.transform.DOBlendableLocalMoveBy(new Vector3(0, 50, 0), 0.5f);
        
        Sequence seq = DG.Tweening.DOTween.Sequence();
        seq.AppendInterval(0.25f);
        seq.AppendCallback(() => { textPoint.DOFade(0, 0.25f);
            textPerfect.DOFade(0, 0.25f);
        });
        seq.AppendInterval(0.25f);
        seq.AppendCallback(() =>
        {
            if (callback != null) 
                callback();
        });
        
        if (bDestroy)
            Destroy(gameObject, 1.5f);
    }

    /// <summary>
    /// Half-size text 150 px above the point; this variant always destroys after 1.5 s, and the 0.5
    /// scale stays on textPoint afterwards.
    /// </summary>
    public void ShowPerfectSmall(string text, Vector3 worldPos, Action callback = null)
    {
        Debug.Log("lordetec--FxGainStar--ShowPerfectSmall==" + text);
        gameObject.SetActive(true);
        var pos = Camera.main.WorldToScreenPoint(worldPos);
        textPoint.transform.localPosition = Vector3.zero;
        textPoint.transform.localScale = Vector3.one * 0.5f;
        textPoint.transform.position = pos + new Vector3(0, 150, 0);
        Color color = textPoint.color;
        color.a = 1;
        textPoint.color = color;
        textPoint.text = text;
        textPoint.transform.DOBlendableLocalMoveBy(new Vector3(0, 50, 0), 0.5f);
        
        Sequence seq = DG.Tweening.DOTween.Sequence();
        seq.AppendInterval(0.25f);
        seq.AppendCallback(() => { textPoint.DOFade(0, 0.25f);
            textPerfect.DOFade(0, 0.25f);
        });
        seq.AppendInterval(0.25f);
        seq.AppendCallback(() =>
        {
            if (callback != null) callback();
        });
        Destroy(gameObject, 1.5f);
    }
    
    public void ShowGainWord(string character, Vector3 worldPos, int index, Action callback = null, bool bDestroy = true)
    {
        Debug.Log("lordetec--FxGainStar--ShowGainWord==" + character);
        gameObject.SetActive(true);
        var pos = Camera.main.WorldToScreenPoint(worldPos);
        textPoint.transform.localPosition = Vector3.zero;
        textPoint.transform.position = pos + new Vector3(0, 50, 0);
        // Scale starts at zero so the first tween pops the character in to 1.1.
        textPoint.transform.localScale = Vector3.zero;
        // The font size stays at 105 on textPoint after the effect.
        textPoint.fontSize = 105;
        
        // The word's rendered width in screen pixels: preferredWidth in canvas units times the
        // canvas scaleFactor.
        var wordWidth = UI.Instance.ingame.wordText.preferredWidth * UI.Instance.ingame.canvas.scaleFactor;
        var wordTextPos = UI.Instance.ingame.wordText.transform.position;
        // This treats the text's position as the word's centre and gives each letter of neededWord
        // an equal slot; e.g. width 400 px, 5 letters, index 2: centre − 200 + 40 + 2 × 80 =
        // centre.
        wordTextPos.x -= wordWidth * 0.5f;
        var charWidth = wordWidth / WordManager.Instance.neededWord.Length;
        wordTextPos.x += charWidth * 0.5f;
        wordTextPos.x += charWidth * index;
        dcUtil.Log($"{UI.Instance.ingame.wordText.preferredWidth}");

        textPoint.text = character;

        
        // Jump to word position
        DG.Tweening.DOTween.Sequence()
            .Append(textPoint.transform.DOScale(1.1f, 0.2f))
            .Append(textPoint.transform.DOScale(1, 0.1f))
            .AppendCallback(()=>
            {
                // The colour tween is started from a callback, so its 0.5 s change runs alongside
                // the 0.5 s jump instead of before it.
                UnityEngine.ColorUtility.TryParseHtmlString("#4D4D4DFF", out var color);
                textPoint.DOColor(color, 0.5f);
            })
            .Append(textPoint.transform.DOJump(wordTextPos, 200, 1, 0.5f))
            .Append(textPoint.transform.DOScale(2, 0.2f))
            .Append(textPoint.transform.DOScale(1, 0.2f))
            .Append(textPoint.DOFade(0, 0.1f))
            .AppendCallback(() =>
            {
                if (callback != null)
                    callback();
                // The destroy is delayed 0.5 s after the full sequence (about 1.3 s), so the jump
                // always finishes.
                if (bDestroy)
                {
                    Destroy(gameObject, 0.5f);
                }
            });
    }
}
