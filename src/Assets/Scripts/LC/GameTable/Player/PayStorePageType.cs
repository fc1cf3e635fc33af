/// <summary>
/// 商店分页（配置表按名字解析）
/// </summary>
public enum PayStorePageType
{
    Privilege,
    Supply,
}
