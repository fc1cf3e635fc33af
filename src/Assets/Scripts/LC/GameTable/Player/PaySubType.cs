/// <summary>
/// 付费商品类型（配置表按名字解析）
/// </summary>
public enum PaySubType
{
    Consumable,
    NonConsumable,
    Subscription,
}
