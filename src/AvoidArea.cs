/*
 * Awards a one-time avoidance bonus in endless mode. Balls are registered with AddBall, and when
 * any collider leaves this trigger the player's AvoidScore is added only if the player hasn't
 * gained a ball and no registered ball shares the tag of the player's sphere. Scoring calls
 * AsDisabled, so the area pays out at most once until Init re-arms it.
 */
using System.Collections.Generic;
using UnityEngine;

public class AvoidArea : MonoBehaviour
{
    private bool bActive = true;
    private List<GameObject> balls = new List<GameObject>();
    
    public void Init()
    {
        bActive = true;
        balls.Clear();
        gameObject.SetActive(true);
    }

    public void AsDisabled()
    {
        bActive = false;
        balls.Clear();
        gameObject.SetActive(false);
    }

    public void OnTriggerExit(Collider other)
    {
        if (GameLogic.gameMode != GameMode.ENDLESS)
        {
            return;
        }

        if (!bActive)
        {
            return;
        }

        if (Player.Instance.bGainedBall)
        {
            return;
        }

        // A registered ball whose tag matches the player's sphere means no score for this area.
        if (CheckBallsSameColor())
        {
            return;
        }

        int avoidScore = Player.Instance.AvoidScore;
        GameInfo.Instance.IncreaseScore(avoidScore);
        Player.Instance.ShowGainPoint(avoidScore, gameObject, false);
        UI.Instance.ingame.ShowPointAnimation();
        AsDisabled();
        dcUtil.Vibrate(VibrateLevel.Light);
    }

    public void AddBall(GameObject ball)
    {
        balls.Add(ball);
    }

    /// <summary>
    /// Null entries are skipped, so destroyed balls still in the list don't count; an empty list
    /// returns false.
    /// </summary>
    public bool CheckBallsSameColor()
    {
        foreach (var ball in balls)
        {
            if (ball != null)
            {
                if (ball.CompareTag(Player.Instance.sphere.tag))
                {
                    return true;
                }
            }
        }

        return false;
    }
}
