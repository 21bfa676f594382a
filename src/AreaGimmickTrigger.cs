/*
 * Kills a player on contact when the player's tag differs from this object's color tag. Hit awards
 * score, effects and any word letter for a collected ball, then hides the ball.
 */
using UnityEngine;

public class AreaGimmickTrigger : MonoBehaviour
{
    void OnTriggerEnter(Collider other)
    {
        if (!GameController.Instance.IsPlaying())
            return;

        Player p = GameController.Instance.FindPlayer(other.gameObject);

        if (p == null)
            return;

        if (!p.IsLive)
            return;

        if (p.IsInvincible)
            return;

        // Tags must match exactly. On a mismatch the local player dies through GameLogic and any
        // other player through its own Dead. A matching tag lets the player pass.
        bool isPlayer = p == Player.Instance;

        if (!(this.gameObject.CompareTag(other.gameObject.tag)))
        {
            dcUtil.Log("dead");
            if (isPlayer)
            {
                GameLogic.Instance.Dead(true);
            }
            else
            {
                p.Dead(true);
            }
        }
    }

    public void Hit(bool isPlayer = true)
    {
        // Score counts only for the local player, and under the REDBALL score type only when this
        // object is tagged Red. Stage mode takes its points from StageModeManager and skips
        // GainedBall.
        if (isPlayer && (Player.Instance.scoreType == Player.ScoreType.NONE || (Player.Instance.scoreType == Player.ScoreType.REDBALL && this.gameObject.CompareTag("Red"))))
        {
            if (GameLogic.gameMode == GameMode.STAGEMODE)
            {
                int point = StageModeManager.Instance.BallScore();
                GameInfo.Instance.IncreaseScore(point);
                Player.Instance.ShowGainPoint(point, this.gameObject, false);
                UI.Instance.ingame.ShowPointAnimation();
            }
            else
            {
                int point = Player.Instance.BallScore;
                GameInfo.Instance.IncreaseScore(point);
                Player.Instance.ShowGainPoint(point, this.gameObject, false);
                UI.Instance.ingame.ShowPointAnimation();
                Player.Instance.GainedBall();
            }
        }

        Player.Instance.ShowBallSplash(this.gameObject);

        if (isPlayer)
        {
            dcUtil.Vibrate(VibrateLevel.Light);
            SoundFx.Instance.PlayBallFx();

            var wordObj = GetComponent<WordObject>();
            if (wordObj != null)
            {
                WordManager.Instance.GainWord(wordObj.character);
            }
        }

        // The splash above shows for every caller. Deactivating the object stops further trigger
        // callbacks, so a ball is collected once.
        this.gameObject.SetActive(false);
    }
}
