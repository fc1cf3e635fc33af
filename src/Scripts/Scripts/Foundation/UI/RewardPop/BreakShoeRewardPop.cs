using UnityEngine;

/// <summary>
/// 鞋损坏
/// </summary>
public class BreakShoeRewardPop : BaseRewardPop {
    /// <summary>
    /// Sets Color to red, then plays a pop that shows only the BreakShoe prefix glyph, since
    /// GetValue returns no digits.
    /// </summary>
    public override void Play(string id, Vector3 offset, int value, bool isCrit)
    {
        Color = Color.red;
        base.Play(id, offset, value, isCrit);
    }

    protected override string GetPrefix()
    {
        return RewardPopType.BreakShoe.ToString();
    }
    protected override string GetValue()
    {
        return null;
    }
}
