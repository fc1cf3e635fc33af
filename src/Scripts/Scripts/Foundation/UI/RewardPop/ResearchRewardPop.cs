/*
 * Tints the value glyphs green, then shows the Research prefix glyph followed by "x" and the
 * value; value 3 gives "x" and "3".
 */
using UnityEngine;

/// <summary>
/// 科技点
/// </summary>
public class ResearchRewardPop : BaseRewardPop {

    private readonly Color m_Color = new Color(0f, 1f, 0.423f);

    public override void Play(string id, Vector3 offset, int value, bool isCrit)
    {
        Color = m_Color;
        base.Play(id, offset, value, isCrit);
    }

    protected override string GetPrefix()
    {
        return RewardPopType.Research.ToString();
    }

    protected override string GetValue()
    {
        return "x" + m_Value;
    }
}
