using UnityEngine;

/// <summary>
/// 帽子损坏
/// </summary>
public class BreakHatRewardPop : BaseRewardPop {
    /// <summary>
    /// Sets Color to red, then plays a pop that shows only the BreakHat prefix glyph, as GetValue
    /// returns no digits.
    /// </summary>
    public override void Play(string id, Vector3 offset, int value, bool isCrit)
    {
        Color = Color.red;
        base.Play(id, offset, value, isCrit);
    }

    protected override string GetPrefix()
    {
        return RewardPopType.BreakHat.ToString();
    }
    protected override string GetValue()
    {
        return null;
    }
}
