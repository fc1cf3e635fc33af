/*
 * Formats numbers and strings for display: it shortens large integers with K, M or B, trims
 * floats, adds signs, and turns ratios into percent text, all using the invariant culture.
 */
using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// 字符串工具
/// </summary>
public static class StringUtils
{
    public static string ReplaceStr(string str, string key, string value)
    {
        // Null or empty input comes back unchanged. A null value replaces key with nothing.
        if (string.IsNullOrEmpty(str))
        {
            return str;
        }
        return str.Replace(key, value ?? "");
    }

    /// 数值的简写：1234 -> 1.2K，1234567 -> 1.2M
    public static string GetSimpleValue(int value, bool isShowSign = false, bool isSimple = true)
    {
        string sign = value < 0 ? "-" : (isShowSign ? "+" : "");
        // Widening to long before Abs lets int.MinValue become positive.
        long abs = Math.Abs((long)value);
        if (!isSimple || abs < 1000)
        {
            return sign + abs;
        }
        string[] units = { "K", "M", "B" };
        double v = abs;
        int unit = -1;
        // Divides by 1000 until the value is below 1000. 1234567 becomes 1.234567 with unit M.
        while (v >= 1000 && unit < units.Length - 1)
        {
            v /= 1000;
            unit++;
        }
        // Floors to one decimal, so 1299 shows 1.2K, not 1.3K. 1000 shows 1K because "0.#" drops a
        // zero decimal.
        v = Math.Floor(v * 10) / 10;
        return sign + v.ToString("0.#", CultureInfo.InvariantCulture) + units[unit];
    }

    /// 小数值保留两位，整数或大数按整数简写
    public static string GetSimpleValue(float value, bool isShowSign = false, bool isSimple = true)
    {
        // Whole numbers and magnitudes of 1000 or more are rounded and go through the integer
        // path. Other values keep up to two decimals, so 3.456 gives 3.46, and a negative value
        // carries its own minus.
        if (Mathf.Abs(value) >= 1000 || value == Mathf.Floor(value))
        {
            return GetSimpleValue(Mathf.RoundToInt(value), isShowSign, isSimple);
        }
        return (isShowSign && value > 0 ? "+" : "") + value.ToString("0.##", CultureInfo.InvariantCulture);
    }

    /// 正数的符号；负数自带负号，返回空
    public static string GetValueSign(float value)
    {
        return value < 0 ? "" : "+";
    }

    /// 比率转百分数文本：0.125 -> "12.5"
    public static string ToPercent(float value, int digits)
    {
        // Rounds to the given digits with halves going away from zero, then prints exactly that
        // many digits. 0.125 with 0 digits gives "13", and with 1 digit gives "12.5".
        return Math.Round(value * 100, digits, MidpointRounding.AwayFromZero).ToString("F" + Mathf.Max(0, digits), CultureInfo.InvariantCulture);
    }
}
