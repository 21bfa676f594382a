/*
 * Bobs its object up one unit and back, 0.5 seconds each way, looping forever with blendable
 * moves, and kills the loop on destroy.
 */
using DG.Tweening;
using UnityEngine;

public class GuideArrow : MonoBehaviour {
    Sequence seq;

    public void Start() {
        seq = DOTween.Sequence()
            .Append(transform.DOBlendableLocalMoveBy(new Vector3(0, 1, 0), 0.5f))
            .Append(transform.DOBlendableLocalMoveBy(new Vector3(0, -1, 0), 0.5f))
            .SetLoops(-1);
    }

    void OnDestroy() {
        seq.Kill();
    }
}
