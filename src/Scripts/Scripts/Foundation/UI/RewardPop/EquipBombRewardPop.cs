/*
 * Shows only the EquipBomb prefix glyph, because GetValue returns no digits.
 */
using UnityEngine;

/// <summary>
/// 装备炸弹
/// </summary>
public class EquipBombRewardPop : BaseRewardPop {
    protected override string GetPrefix()
    {
        return RewardPopType.EquipBomb.ToString();
    }
    protected override string GetValue()
    {
        return null;
    }
}
