using UnityEngine;

/// <summary>
/// One slot of the wheel of fortune: what it gives, how much, its weight in the draw and the slot
/// object whose angle the wheel stops at.
/// </summary>
[System.Serializable]
public class RewardInfo
{
    public RewardType type;
    public int value;
    public int rate;
    public GameObject obj;
}
