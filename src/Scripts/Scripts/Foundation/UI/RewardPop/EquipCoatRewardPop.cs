/*
 * Shows only the EquipCoat prefix glyph, because GetValue returns no digits.
 */
using UnityEngine;

/// <summary>
/// 装备外套
/// </summary>
public class EquipCoatRewardPop : BaseRewardPop {
    protected override string GetPrefix()
    {
        return RewardPopType.EquipCoat.ToString();
    }
    protected override string GetValue()
    {
        return null;
    }
}
