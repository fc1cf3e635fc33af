/*
 * Maps quality indices 0 to 5 to fixed colours and uses them to colour text.
 */
using UnityEngine;

/// <summary>
/// 品质颜色工具：0白 1绿 2蓝 3紫 4黄 5红
/// </summary>
public static class QualityUtils
{
    private static readonly Color[] m_Colors =
    {
        new Color(1f, 1f, 1f),
        new Color(0.173f, 0.91f, 0f),
        new Color(0f, 0.635f, 1f),
        new Color(0.753f, 0.251f, 1f),
        new Color(1f, 0.8f, 0f),
        new Color(1f, 0.231f, 0.231f),
    };

    public static Color GetColor(int quality)
    {
        // Out-of-range values clamp to the ends, so -1 gives white and 9 gives red.
        return m_Colors[Mathf.Clamp(quality, 0, m_Colors.Length - 1)];
    }

    public static Color GetColor(QualityType type)
    {
        return GetColor((int)type);
    }

    /// 按品质给文字上色
    public static string OverlyQualityColor(string str, int quality)
    {
        return ColorUtils.SetTextColor(str, GetColor(quality));
    }
}
