/*
 * A speed-boost pad that fires for a live player's "PlayerSphere" collider when DashCoolTime is
 * 0.1 or more. It resets DashCoolTime to 0, so the next dash needs the value back at 0.1. Only the
 * local player gets the camera, vibration and sound effects.
 */
using UnityEngine;

public class Dash : MonoBehaviour
    {
        void OnTriggerEnter(Collider other)
        {
            Player p = GameController.Instance.FindPlayer(other.gameObject);

            if (p == null)
                return;

            if (!p.IsLive)
                return;

            if (other.name.CompareTo("PlayerSphere") != 0)
                return;

            if (p.DashCoolTime < 0.1f)
                return;

            bool isPlayer = p == Player.Instance;

            p.SpeedUp();

            p.DashCoolTime = 0;
            p.ShowSpeedUpFx();

            if (isPlayer)
            {
                p.FxZoomOutIn();
                dcUtil.Vibrate(VibrateLevel.Medium);
                dcUtil.PlaySound(SoundFx.Instance.dash);
            }
        }
    }
