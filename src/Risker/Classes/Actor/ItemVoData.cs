/// <summary>
/// 物品数据与其配置
/// </summary>
public class ItemVoData
{
    public ItemVo Vo;

    public int Id { get { return Vo.Id; } }

    /// <summary>
    /// Looked up on every access rather than cached, and Vo must be non-null.
    /// </summary>
    public Items.ItemConfigLO Lo { get { return Items.ItemConfigLO.Get(Vo.Id); } }
}
