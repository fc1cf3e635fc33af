/// <summary>
/// 生产工具
/// </summary>
public static class ProduceUtils
{
    /// <summary>
    /// The key comes from the enum name, so Item gives "ProduceType_Item".
    /// </summary>
    public static string GetTypeName(ProduceType type)
    {
        return LaMgr.GetLa("ProduceType_" + type);
    }
}
