/*
 * Formats a count of seconds as zero-padded clock text, dropping fractions and treating negatives
 * as zero.
 */
using UnityEngine;

/// <summary>
/// 时间工具
/// </summary>
public static class TimeUtils
{
    /// 秒 -> 时:分:秒
    public static string ConvertSecondToHms(float second)
    {
        int total = Mathf.Max(0, Mathf.FloorToInt(second));
        // 3725.9 floors to 3725 and gives 01:02:05. Hours are not capped, so 100 hours prints as
        // 100.
        return (total / 3600).ToString("00") + ":" + (total % 3600 / 60).ToString("00") + ":" + (total % 60).ToString("00");
    }

    /// 秒 -> 分:秒
    public static string ConvertSecondToMs(float second)
    {
        int total = Mathf.Max(0, Mathf.FloorToInt(second));
        // Minutes do not wrap into hours, so 3725 gives 62:05.
        return (total / 60).ToString("00") + ":" + (total % 60).ToString("00");
    }
}
