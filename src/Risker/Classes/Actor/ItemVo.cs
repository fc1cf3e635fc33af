/// <summary>
/// 物品存档数据
/// </summary>
public class ItemVo : BaseVo
{
    /// <summary>
    /// Config id that ItemVoData passes to ItemConfigLO.Get to find the item's config.
    /// </summary>
    public int Id;
    public int Amount;
    public float Durability;
    public long FromBuild;
}
