/*
 * Shows the revive panel after a run ends: it slides in, then a radial countdown runs. When the
 * countdown finishes, the revive button is swapped for retry. Both handlers hide the panel and
 * pass control to the game controller's end state.
 */
using UnityEngine;
using DG.Tweening;

using TMPro;
using UnityEngine.UI;

public class UIRevive : MonoBehaviour {

    public Image panel;
    public ActionRadial reviveTimer;
    public GameObject revive;
    public GameObject retry;
    public GameObject life;
    public TextMeshProUGUI textLife;
    
    public	void	Show() {
		MyDebug.Log("kiro--UIRevive--Show");

        this.gameObject.SetActive(true);
        // With spare lives, the count is shown and revive moves onto retry's position. Otherwise
        // retry moves onto revive's position.
        if (MonoSingleton<GameInfo>.Instance.ReviveLife > 0) {
            life.SetActive( true );
            textLife.text = string.Format( "X{0}", MonoSingleton<GameInfo>.Instance.ReviveLife );
            revive.transform.localPosition = retry.transform.localPosition; 
        } else {
            retry.transform.localPosition = revive.transform.localPosition; 
        }

        // The panel is shifted up 1136 units, slides to y -10 and settles at 0. Only then does the
        // countdown begin.
        panel.transform.Translate(0, 1136, 0, Space.Self);
        DOTween.Sequence()
        .Append(panel.transform.DOLocalMoveY(-10, 0.5f))
        .Append(panel.transform.DOLocalMoveY(0, 0.1f))
        
        .AppendCallback( ()=>{
            reviveTimer.Begin(()=>{
                revive.SetActive(false);
                retry.SetActive(true);
            });
        });

	}

	public	void	OnRevive(){
		this.gameObject.SetActive( false );

        MonoSingleton<GameController>.Instance.gamestateEnd.OnRevive();
	}
	
    public void OnReviveByLife() {
		this.gameObject.SetActive( false );

        MonoSingleton<GameController>.Instance.gamestateEnd.OnReviveByLife();
	}
}
