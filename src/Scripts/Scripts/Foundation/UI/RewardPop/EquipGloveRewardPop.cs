/*
 * Shows only the EquipGlove prefix glyph, because GetValue returns no digits.
 */
using UnityEngine;

/// <summary>
/// 装备手套
/// </summary>
public class EquipGloveRewardPop : BaseRewardPop {
    protected override string GetPrefix()
    {
        return RewardPopType.EquipGlove.ToString();
    }
    protected override string GetValue()
    {
        return null;
    }
}
