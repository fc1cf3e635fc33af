/*
 * Shows only the Level prefix glyph, because GetValue returns no digits.
 */
using UnityEngine;

/// <summary>
/// 升级
/// </summary>
public class LevelRewardPop : BaseRewardPop {
    protected override string GetPrefix()
    {
        return RewardPopType.Level.ToString();
    }
    protected override string GetValue()
    {
        return null;
    }
}
