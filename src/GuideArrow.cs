using DG.Tweening;
using UnityEngine;

public class GuideArrow : MonoBehaviour {
    public void Start() {
        DOTween.Sequence()
            .Append(transform.DOBlendableLocalMoveBy(new Vector3(0, 1, 0), 0.5f))
            .Append(transform.DOBlendableLocalMoveBy(new Vector3(0, -1, 0), 0.5f))
            .SetLoops(-1);
    }
}
