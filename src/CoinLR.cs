/*
 * Places a coin object across the road, using BallLR's sideways offset with a range derived from
 * the road and gate widths.
 */
using UnityEngine;

public class CoinLR : BallLR
{
    public GameObject obj;
    private float gateWidth = 1.5f;
    private float roadWidth = 6.5f;
    
    /// <summary>
    /// Overridden empty, so BallLR's Start does not run; InitPosition does the setup.
    /// </summary>
    public override void Start()
    {
    }

    public void InitPosition()
    {
        // Half the free width beside the gate: with the defaults, (6.5 − 1.5) × 0.5 = 2.5, so
        // widthPosition 1 puts obj at x = 2.5.
        MoveWidth = (roadWidth - gateWidth) * 0.5f;

        StopMove();
        if (obj != null)
        {
            obj.SetActive(true);
            var objPosition = obj.transform.localPosition;
            objPosition.x = widthPosition * MoveWidth;
            obj.transform.localPosition = objPosition;

            ball = obj;
        }
    }

    /// <summary>
    /// Sets the road width; call before InitPosition for it to take effect.
    /// </summary>
    public void InitRoadWidth(float size)
    {
        roadWidth = size;
    }
    
    public override void CopyObject(BallLR src)
    {
        base.CopyObject(src);
    }
}
