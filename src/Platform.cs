/*
 * Acts as a jump pad. When a player who is not already jumping enters during play, that player
 * jumps, takes the platform's tag as its color and shows the gain effect. Score, vibration and the
 * jump sound apply only to the local player.
 */
using UnityEngine;

public class Platform : MonoBehaviour {
    void OnTriggerEnter(Collider other) {
        dcUtil.Log("JumpBox.OnTriggerEnter");
        if (!GameController.Instance.IsPlaying()) return;

        var player = GameController.Instance.FindPlayer(other.gameObject);
        if (player == null) return;
        if (player.IsJumping) return;

        var isPC = player == Player.Instance;

        // 일단 자신이 얻은 만큼 점수를 획득
        if (Player.Instance.scoreType == Player.ScoreType.JUMP) {
            if( isPC ) {
                int point = Player.Instance.BallScore;
                GameInfo.Instance.IncreaseScore(point);
                Player.Instance.ShowGainPoint(point, gameObject, false);
                UI.Instance.ingame.ShowPointAnimation();
            }
        }

        player.Jump();

        // 얻은 ball을 player 색상과 일치 시킴
        player.ChangeColor(tag);

        // battery fx
        player.ShowGainBallFx();

        // 진동
        if (isPC) {
            dcUtil.Vibrate(VibrateLevel.Medium);

            // 효과음
            SoundFx.Instance.PlayJump();
        }
    }
}
