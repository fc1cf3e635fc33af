using UnityEngine;

/// <summary>
/// 戒指损坏
/// </summary>
public class BreakRingRewardPop : BaseRewardPop {
    /// <summary>
    /// Sets Color to red, then plays a pop that shows only the BreakRing prefix glyph, since
    /// GetValue returns no digits.
    /// </summary>
    public override void Play(string id, Vector3 offset, int value, bool isCrit)
    {
        Color = Color.red;
        base.Play(id, offset, value, isCrit);
    }

    protected override string GetPrefix()
    {
        return RewardPopType.BreakRing.ToString();
    }
    protected override string GetValue()
    {
        return null;
    }
}
