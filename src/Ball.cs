using UnityEngine;

/// <summary>
/// A ball on the road. A racer of the same colour (tag) gains it: the hit scores the ball with the
/// current combo, then the combo rises. Another colour is left to the AreaGimmickTrigger beside it,
/// which kills.
/// </summary>
public class Ball : MonoBehaviour
{
    public AvoidArea avoidArea;

    private bool bGained;

    /// <summary>
    /// Called again each time a pooled ball is placed, so it can be gained once more.
    /// </summary>
    public void Start()
    {
        bGained = false;
    }

    void OnTriggerEnter(Collider other)
    {
        if (bGained || !GameController.Instance.IsPlaying())
            return;

        Player p = GameController.Instance.FindPlayer(other.gameObject);
        if (p == null || !p.IsLive || !CompareTag(other.gameObject.tag))
            return;

        bGained = true;
        bool isPlayer = p == Player.Instance;

        // A gained ball's area pays no avoid score.
        if (avoidArea != null)
            avoidArea.AsDisabled();

        GetComponent<AreaGimmickTrigger>().Hit(isPlayer);

        if (isPlayer)
        {
            Player.Instance.IncreaseCombo();
            Player.Instance.ShowAwesome();
        }
    }
}
