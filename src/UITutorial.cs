/*
 * Slides the tutorial panel in from 1136 units above with a small overshoot. On OK it slides the
 * panel back up, hides it and starts the in-game state.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UITutorial:MonoBehaviour
{
    public Image panel;

    private bool bOK;

    public void Show()
    {
MyDebug.Log("devlog--UITutorial--ShowPopup");
        gameObject.SetActive(true);

        dcUtil.PlaySound(SoundFx.Instance.startSwipe);
        panel.transform.Translate(0f, 1136f, 0f, Space.Self);

        Sequence seq = DOTween.Sequence();
        // Moving to -10 and then to 0 gives a short bounce past the resting point.
        seq.Append(panel.transform.DOLocalMoveY(-10f, 0.5f));
        seq.Append(panel.transform.DOLocalMoveY( 0f, 0.1f));
    }
    
    
    
    public void OnOk()
    {
        // bOK stays true after the first press, so later presses return here.
        if (bOK)
        {
            return; // 중복 입력 차단
        }

        bOK = true;
        
        dcUtil.PlaySound(SoundFx.Instance.startSwipe);

        Sequence seq = DOTween.Sequence();
        seq.Append(panel.transform.DOLocalMoveY(1136f, 0.5f));
        seq.AppendCallback(() => {
            gameObject.SetActive(false);
            GameController.Instance.gamestateInGame.Begin();
        });
    }
}
