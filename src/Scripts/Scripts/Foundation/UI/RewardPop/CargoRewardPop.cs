/*
 * Tints the value glyphs pale yellow, then shows the Cargo prefix glyph followed by "x" and the
 * value; value 5 gives the glyphs "x" and "5".
 */
using UnityEngine;

/// <summary>
/// 货币
/// </summary>
public class CargoRewardPop : BaseRewardPop {

    private readonly Color m_Color = new Color(1f, 0.985f, 0.674f);

    public override void Play(string id, Vector3 offset, int value, bool isCrit)
    {
        Color = m_Color;
        base.Play(id, offset, value, isCrit);
    }

    protected override string GetPrefix()
    {
        return RewardPopType.Cargo.ToString();
    }
    protected override string GetValue()
    {
        return "x" + m_Value;
    }
}
