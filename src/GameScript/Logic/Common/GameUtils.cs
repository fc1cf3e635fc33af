/*
 * Builds coloured names for game modes and the town, and turns dotted version strings into numbers
 * that can be compared.
 */
using UnityEngine;

/// <summary>
/// 游戏通用工具
/// </summary>
public static class GameUtils
{
    /// 带颜色的游戏模式名
    public static string GetGameModeColorName(Common.GameModeConfigLO lo, string prefix = "", string suffix = "")
    {
        if (lo == null)
        {
            return "";
        }
        // The mode id picks the colour through QualityUtils, which clamps ids outside 0 to 5.
        return ColorUtils.SetTextColor(prefix + lo.Name + suffix, QualityUtils.GetColor(lo.id));
    }

    /// 带颜色的城镇名
    public static string GetTownColorName()
    {
        return ColorUtils.SetTextColor(Model<UserModel, UserModelEventType>.Instance.TownName, "#FF9900");
    }

    /// 版本号转数值：2.0.17 -> 2000017
    public static int GetVersionValue(string version)
    {
        // Packs the first three dot parts into three decimal digits each. "2.0.17" gives
        // (2*1000+0)*1000+17 = 2000017. Missing or non-numeric parts count as 0, so "2.1" gives
        // 2001000. An empty or null version gives 0.
        int value = 0;
        if (!string.IsNullOrEmpty(version))
        {
            string[] parts = version.Split('.');
            for (int i = 0; i < 3; i++)
            {
                int part = 0;
                if (i < parts.Length)
                {
                    int.TryParse(parts[i], out part);
                }
                value = value * 1000 + part;
            }
        }
        return value;
    }

    /// 是否低于当前程序版本
    public static bool IsVersionLower(string version)
    {
        // Compares against Application.version, the running app's version.
        return GetVersionValue(version) < GetVersionValue(Application.version);
    }
}
