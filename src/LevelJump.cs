/*
 * When a player who is not already jumping enters this trigger during play, generates further
 * stage content and points that player's spline at the next map with auto-follow off. It then runs
 * the stage jump and level-up; only the local player gets the vibration.
 */
using UnityEngine;

public class LevelJump : MonoBehaviour {
    private void OnTriggerEnter(Collider other) {
        if (!GameController.Instance.IsPlaying()) return;

        var player = GameController.Instance.FindPlayer(other.gameObject);
        if (player == null) return;
        if (player.IsJumping) return;

        StageManager.Instance.Generate(1, 0.5f);

        player.spline.autoFollow = false;
        player.spline.computer = StageManager.Instance.GetNextMap();

        player.StageJump();
        player.LevelUp();

        // 진동
        if (player == Player.Instance)
            dcUtil.Vibrate(VibrateLevel.Medium);
    }
}
