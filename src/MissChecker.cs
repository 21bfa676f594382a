/*
 * Counts a miss when the collider named PlayerSphere leaves this trigger while the player is alive
 * and not invincible; the miss is shown only when CancelCombo returns true.
 */
using UnityEngine;

// this checker is used to determine Player's Miss
public class MissChecker : MonoBehaviour {
    private void OnTriggerExit(Collider other) {
        if (!Player.Instance.IsLive) return;
        if (Player.Instance.IsInvincible) return;
        if (other.name.CompareTo("PlayerSphere") != 0) return;

        if (Player.Instance.CancelCombo())
            UI.Instance.ingame.ShowMiss();
    }
}
