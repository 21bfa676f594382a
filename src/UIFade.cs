/*
 * Drives a full-screen fade overlay made of a panel image and loading text whose alpha is tweened
 * to cover or reveal the screen. Show without a duration snaps both to opaque, while
 * Show(duration) and Out fade them to opaque. In fades both to transparent and deactivates the
 * object when the panel's fade completes. OutIn chains cover, callback, hold and reveal.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UIFade : MonoBehaviour {

    public Image panel;
    public Image loadingImage;
    public Text loadingText;

    public void Show(){
        MyDebug.Log("dbg--UIFade--Show");
        gameObject.SetActive (true);
        // Killing running tweens on these targets keeps an older fade from fighting the new alpha.
        panel.DOKill();
        loadingText.DOKill();

        Color c = panel.color;
        c.a = 1f;
        panel.color = c;

        c = loadingText.color;
        c.a = 1f;
        loadingText.color = c;
    }

    public void Show(float duration){
        gameObject.SetActive(true);
        panel.DOKill();
        loadingText.DOKill();
        panel.DOFade(1f, duration);
		loadingText.DOFade(1f, duration);
    }

    public void Out(float duration = 0.5f) {
        gameObject.SetActive(true);
        panel.DOKill();
        loadingText.DOKill();
        panel.DOFade(1f, duration);
        loadingText.DOFade(1f, duration);
    }

    public void In(float duration){
        gameObject.SetActive(true);
        // Only the panel's completion deactivates the object; the text fade runs alongside it with
        // the same duration.
        panel.DOFade(0f, duration).onComplete = () =>{
            gameObject.SetActive (false);
        };
		loadingText.DOFade(0f, duration);
	}

    /// <summary>
    /// Example: with duration 0.5 and delay 1, the overlay is opaque at 0.5s, the callback runs, it
    /// holds until 1.5s, is transparent at 2s and is then deactivated. The text follows a parallel
    /// sequence with the same timing but no callback.
    /// </summary>
    public void OutIn(float duration, float delay, System.Action callback = null) {

        gameObject.SetActive(true);



        Sequence sq = DOTween.Sequence();

        sq.Append(panel.DOFade(1f, duration))

          .AppendCallback(() =>

          {

              if (callback != null) callback();

          })

          .AppendInterval(delay)
          .Append(panel.DOFade(0f, duration))
          .AppendCallback(() =>

                          {

                              gameObject.SetActive(false);

                          });



        Sequence sq1 = DOTween.Sequence();

        sq1.Append(loadingText.DOFade(1f, duration))
           .AppendInterval(delay)
           .Append(loadingText.DOFade(0f, duration));



    }
}
