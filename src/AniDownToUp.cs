using DG.Tweening;
using UnityEngine;

/// <summary>
/// Floating text effect: rises from where it is placed and is destroyed after a second.
/// </summary>
public class AniDownToUp : MonoBehaviour
{
    void Start()
    {
        transform.DOBlendableLocalMoveBy(new Vector3(0, 50, 0), 0.5f);
        Destroy(gameObject, 1f);
    }
}
