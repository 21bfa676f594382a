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
        
        // The coin total and gain effect go to the local player even when an AI took the coin;
        // only sound, vibration and UI refresh are limited to the local player.
        GameInfo.Instance.Coin++;
        gameObject.SetActive(false);
        Player.Instance.ShowGainBallFx();
        if (isMyCoin)
        {
            SoundFx.Instance.PlayClick();
            dcUtil.Vibrate(VibrateLevel.Light);
            UI.Instance.ingame.UpdateCoin();
            UI.Instance.ingame.ShowCoinAnimation();
        }
    }
}
