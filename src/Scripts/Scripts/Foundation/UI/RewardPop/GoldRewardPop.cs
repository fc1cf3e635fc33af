/*
 * Tints the value glyphs amber, then shows the Gold prefix glyph followed by the base class's
 * formatted value.
 */
using UnityEngine;

/// <summary>
/// 金币
/// </summary>
public class GoldRewardPop : BaseRewardPop {

    private readonly Color m_Color = new Color(1f, 0.811f, 0f);

    public override void Play(string id, Vector3 offset, int value, bool isCrit)
    {
        Color = m_Color;
        base.Play(id, offset, value, isCrit);
    }

    protected override string GetPrefix()
    {
        return RewardPopType.Gold.ToString();
    }
}
