/*
 * On Start, replaces any existing ball with a fresh instance of prefab under this object, shifts
 * it sideways by widthPosition * MoveWidth, then starts its movement through SetMove.
 */
using DG.Tweening;
using UnityEngine;

public class ObstacleLR : BallLR {
    public GameObject prefab;

    public override void Start() {
        if (ball != null)
            Destroy(ball);

        ball = Instantiate(prefab, transform);

        ball.transform.Translate(widthPosition * MoveWidth, 0, 0);

        SetMove();
    }
}
