using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Coin pickup counted for any live racer during play.
/// </summary>
public class Coin : MonoBehaviour
{
    public void OnTriggerEnter(Collider other)
    {
        if (!GameController.Instance.IsPlaying())
        {
            return;
        }

        Player p = GameController.Instance.FindPlayer(other.gameObject);
        if (p == null)
        {
            return;
        }

        if (!p.IsLive)
        {
            return;
        }
        
        bool isMyCoin = p == Player.Instance;
        
        // The gain effect shows on the racer that took the coin; the coin counts, with sound,
        // vibration and UI refresh, only for the local player.
        gameObject.SetActive(false);
        p.ShowGainBallFx();
        if (isMyCoin)
        {
            GameInfo.Instance.Coin++;
            SoundFx.Instance.PlayClick();
            dcUtil.Vibrate(VibrateLevel.Light);
            UI.Instance.ingame.UpdateCoin();
            UI.Instance.ingame.ShowCoinAnimation();
        }
    }
}
