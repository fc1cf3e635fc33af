/*
 * Shows only the EquipGun prefix glyph, because GetValue returns no digits.
 */
using UnityEngine;

/// <summary>
/// 装备枪械
/// </summary>
public class EquipGunRewardPop : BaseRewardPop {
    protected override string GetPrefix()
    {
        return RewardPopType.EquipGun.ToString();
    }
    protected override string GetValue()
    {
        return null;
    }
}
