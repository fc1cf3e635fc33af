/// <summary>
/// 生产类型（建筑信息界面的分页）
/// </summary>
public enum ProduceType
{
    Item,
    Equip,
    Research,
}
