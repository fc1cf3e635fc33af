/*
 * Turns a language-table key into display text by fetching the key's row and picking the column
 * for the static LanguageType; null traditional-Chinese or English cells fall back to the Chinese
 * text.
 */
using Language;

public enum LanguageType
{
    Chinese,
    ChineseTraditional,
    English,
    /// <summary>
    /// CN has the same value as Chinese, so both reach the default branch of GetLa.
    /// </summary>
    CN = Chinese,
}

/// <summary>
/// 多语言：按当前语言从语言表取文字，没有配置的键原样返回
/// </summary>
public static class LaMgr
{
    public static LanguageType LanguageType { get; set; }

    public static string GetLa(string key)
    {
        if (string.IsNullOrEmpty(key))
        {
            return key;
        }
        var lo = LanguageConfigLO.Get(key);
        if (lo == null)
        {
            return key;
        }
        switch (LanguageType)
        {
            case LanguageType.ChineseTraditional:
                return lo.ChineseTraditional ?? lo.Chinese;
            case LanguageType.English:
                return lo.English ?? lo.Chinese;
            default:
                return lo.Chinese;
        }
    }
}
