/*
 * Wraps text in rich-text color tags, taking the color as a Unity Color, a ready-made color string
 * or a packed RGB int.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;


public class ColorUtils
{
    
    /// <summary>
    /// 为字符串添加颜色
    /// </summary>
    public static string SetTextColor(string str, Color color)
    {
        // ToHtmlStringRGB drops alpha, so translucent colors lose their transparency in the tag.
        return "<color=#" + ColorUtility.ToHtmlStringRGB(color) + ">" + str + "</color>";
    }

    /// <summary>
    /// 为字符串添加颜色
    /// </summary>
    public static string SetTextColor(string str, string color)
    {
        return "<color=" + color + ">" + str + "</color>";
    }

    /// <summary>
    /// 为字符串添加颜色
    /// </summary>
    /// <param name="str">原始字符串</param>
    /// <param name="color">颜色值如：0xABCDEF</param>
    public static string SetTextColor(string str, int color)
    {
        // X6 pads to six hex digits, so 0xFF0000 becomes #FF0000 and 255 becomes #0000FF.
        return SetTextColor(str, "#" + color.ToString("X6"));
    }

}
