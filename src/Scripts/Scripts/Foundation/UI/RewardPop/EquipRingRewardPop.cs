/*
 * Shows only the EquipRing prefix glyph, because GetValue returns no digits.
 */
using UnityEngine;

/// <summary>
/// 装备戒指
/// </summary>
public class EquipRingRewardPop : BaseRewardPop {
    protected override string GetPrefix()
    {
        return RewardPopType.EquipRing.ToString();
    }
    protected override string GetValue()
    {
        return null;
    }
}
