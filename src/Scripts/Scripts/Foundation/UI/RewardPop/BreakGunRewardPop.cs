using UnityEngine;

/// <summary>
/// 枪损坏
/// </summary>
public class BreakGunRewardPop : BaseRewardPop {
    /// <summary>
    /// Sets Color to red, then plays a pop that shows only the BreakGun prefix glyph, as GetValue
    /// returns no digits.
    /// </summary>
    public override void Play(string id, Vector3 offset, int value, bool isCrit)
    {
        Color = Color.red;
        base.Play(id, offset, value, isCrit);
    }

    protected override string GetPrefix()
    {
        return RewardPopType.BreakGun.ToString();
    }
    protected override string GetValue()
    {
        return null;
    }
}
